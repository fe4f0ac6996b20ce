/*
 * Makes the wish-list calls over an RpcClient the caller opened: the query reads a count, then an
 * ID, link, e-mail and comment for each entry; the delete sends the ID count before the IDs.
 */
using System.Collections.Generic;
using NntpApp.nntp.server;

namespace NntpApp.nntp.upload
{
	/// <summary>
	/// The service calls on the website wish list.
	/// </summary>
	public static class UploadWishlistRpc
	{
		public static List<UploadWishlist> QueryUploadWishlist(RpcClient client)
		{
			client.Call("QueryUploadWishlist", false);
			client.CheckError();
			int count = client.str.GetInt();
			List<UploadWishlist> list = new List<UploadWishlist>(count);
			for (int i = 0; i < count; i++) {
				UploadWishlist w = new UploadWishlist();
				w.ID = client.str.GetLong();
				w.Link = client.str.GetString();
				w.EMail = client.str.GetString();
				w.Comment = client.str.GetString();
				list.Add(w);
			}
			return list;
		}

		public static void DeleteUploadWishlist(RpcClient client, List<long> ids)
		{
			client.Call("DeleteUploadWishlist", false);
			client.str.SendInt(ids.Count);
			foreach (long id in ids) {
				client.str.SendLong(id);
			}
			// The error check comes after every ID is sent, so the whole request is written before
			// any answer is read.
			client.CheckError();
		}
	}
}
