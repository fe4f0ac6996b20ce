/*
 * Holds one newsgroup's figures as the server reports them and turns them into Newsgroup objects,
 * one at a time or a whole list at once. The nested classes give DelegateComparer the key that
 * each sort order uses.
 */
using System;
using System.Collections.Generic;
using NntpApp.nntp;

namespace NntpApp.nntp.server
{
	public class ServerGroup
	{
		public string Name;
		public long ID;
		
		public int NumFiles;
		public int NumThreads;
		public int NumArticles;
		public bool Thumbnails;
		public bool Search;
		public DateTime LastUpdated;
		public string NewsgroupType;
		
		public int[] PresetCategoryIDs;
		
		/// <summary>
		/// Copies the name, counts, type, thumbnail flag and category IDs; ID, Search and
		/// LastUpdated are not carried over.
		/// </summary>
		public Newsgroup ToNewsgroup()
		{
			Newsgroup g=new Newsgroup();
			g.Name=Name;
			
			g.Activity=NumArticles;
			g.NewsgroupType=NewsgroupType;
			// NumThreads is stored in NumGarneFens.
			g.NumGarneFens=NumThreads;
			g.NumFiles=NumFiles;
			g.Thumbnails=Thumbnails;		
			
			// Arrays are reference types, so this group and the new Newsgroup share one array, and
			// a change made through either shows in both.
			g.CategoryIDs=PresetCategoryIDs;
			
			return g;
		}
		
		/// <summary>
		/// Keeps the input order. An empty list gives an empty list, and a null element throws
		/// NullReferenceException.
		/// </summary>
		public static List<Newsgroup> ToNewsgroup(List<ServerGroup> list)
		{
			List<Newsgroup> glist=new List<Newsgroup>();
			foreach(ServerGroup g in list) {
				glist.Add( g.ToNewsgroup() );
			}
			
			return glist;		
		}
		
	    /// <summary>Sorter newsgrupper efter navn</summary>
	    public class SortName : NntpApp.util.DelegateComparer<ServerGroup>
	    {
		    public override IComparable Get(ServerGroup ug)
		    {
			    return ug.Name;
		    }
	    }

	    /// <summary>Sorter newsgrupper efter antal filer</summary>
	    public class SortFiles : NntpApp.util.DelegateComparer<ServerGroup>
	    {
		    public override IComparable Get(ServerGroup ug)
		    {
			    return ug.NumFiles;
		    }
	    }

	    /// <summary>Sorter newsgrupper efter antal tråde</summary>
	    public class SortThreads : NntpApp.util.DelegateComparer<ServerGroup>
	    {
		    public override IComparable Get(ServerGroup ug)
		    {
			    return ug.NumThreads;
		    }
	    }

	    /// <summary>Sorter newsgrupper efter aktivitet</summary>
	    public class SortArticles : NntpApp.util.DelegateComparer<ServerGroup>
	    {
		    public override IComparable Get(ServerGroup ug)
		    {
			    return ug.NumArticles;
		    }
	    }
	
	    /// <summary>Sorter newsgrupper efter thumbnails, derefter aktivitet</summary>
	    public class SortThumbnails : NntpApp.util.DelegateComparer<ServerGroup>
	    {
		    public override IComparable Get(ServerGroup ug)
		    {
			    // The flag becomes 1 or 0, so groups with thumbnails give the larger key.
			    return ug.Thumbnails ? 1 : 0;
		    }
		    
		    public override IComparable Get2(ServerGroup ug)
		    {
			    return ug.NumArticles;
		    }
	    }
	}
}
