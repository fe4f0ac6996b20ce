using System;

namespace NntpApp.nntp.server
{
	/// <summary>
	/// Asks the service for a trial account for the e-mail address, with the answer to its
	/// captcha challenge.
	/// </summary>
	public static class ServerTrialAccountUtil
	{
		/// <summary>
		/// The service's answer: "OK" when the account was made, else why not.
		/// </summary>
		public static string CreateTestAccount(string email, string challengeHash, string response)
		{
			using (RpcClient client = RpcClient.SearchAnonymous()) {
				client.Call("CreateTestAccount", true);
				client.str.SendString(email);
				client.str.SendString(challengeHash);
				client.str.SendString(response);
				client.CheckError();
				return client.str.GetString();
			}
		}
	}
}
