/*
 * Holds a bookmark's name and link plus a target type and target. The constructor defaults the
 * type to Garnefen with no targets set, and ToString shows Name.
 */
using System;

namespace NntpApp.nntp.bookmark
{
 [Serializable] 
 public class Bookmark
 {
  public string Link;
  public string Name;

  public BookmarkType TargetType;
  public Garnefen Garnefen;
  public Newsgroup Newsgroup;

  public Bookmark()
  {
   TargetType=BookmarkType.Garnefen;
   this.Garnefen=null;
   this.Newsgroup=null;
  }

  public override string ToString()
  {
   return Name;
  }
 }
}
