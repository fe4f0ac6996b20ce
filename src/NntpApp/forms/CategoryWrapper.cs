/*
 * Wraps a newsgroup category so list controls display the name supplied by an ICategoryNaming
 * form, while equality and hashing follow the wrapped category value alone, whichever form named
 * it.
 */
using System;
using NntpApp.nntp;

#region CategoryWrapper
/* ---------------------  CategoryWrapper  --------------------- */
namespace NntpApp.forms {
	public class CategoryWrapper {
		private ICategoryNaming frm;

		public NewsgroupList.Category Category;
	
		public CategoryWrapper(ICategoryNaming frm, NewsgroupList.Category cat){
			this.frm = frm;
			Category = cat;
		}
		
		public override string ToString(){
			return frm.GetCategoryName(Category);
		}

		public override bool Equals(Object obj){
			return ((CategoryWrapper)obj).Category == Category;
		}

		public override int GetHashCode(){
			return Category.GetHashCode();
		}
	}
}
#endregion
