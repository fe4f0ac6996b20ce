/*
 * Lets an account tab be filled in with a username and password.
 */
namespace NntpApp.config
{
	public interface IConfigTabAccount
	{
        void ConfigAccount(string username, string password);
    }
}
