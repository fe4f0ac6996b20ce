using System;

namespace NntpApp.nntp.server
{
	/// <summary>
	/// Helpers of the system categories.
	/// </summary>
	public static class SystemCategoryUtil
	{
		private const string KeyWizardCategoriesDeleted = "SystemCategories.WizardCategoriesDeleted";

		/// <summary>
		/// The newsgroup wizard of older versions made user categories named as the preset
		/// categories; the system categories show those groups now, so such categories are removed,
		/// once.
		/// </summary>
		public static void DeleteOldNewsgroupWizardCategories()
		{
			if (AppConfig.Instance.GetBool(KeyWizardCategoriesDeleted, false)) return;
			foreach (NewsgroupList.Category c in NewsgroupList.Subscribed.CategoriesFiltered)
			{
				foreach (SystemCategory s in SystemCategory.GetAll())
				{
					if (string.Equals(c.Name, s.ShortName, StringComparison.OrdinalIgnoreCase))
					{
						NewsgroupList.Subscribed.RemoveCategory(c);
						break;
					}
				}
			}
			AppConfig.Instance.SetBool(KeyWizardCategoriesDeleted, true);
		}
	}
}
