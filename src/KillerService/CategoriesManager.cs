/*
 * Reads, updates and clears application categories by forwarding each call to BWCServiceController
 * with true as the trailing argument.
 */
using System.Collections.Generic;

namespace KillerService
{
    public interface ICategoriesManager
    {
        bool GetCategoryList(ref List<ICategoryInfo> listCategoryInfo);
        bool UpdateCategory(ICategoryInfo categoryInfo);
        bool ClearCategories();
    }

    /// <summary>
    /// Thin pass-through to BWCServiceController, like ConfigurationManager.
    /// </summary>
    internal class CategoriesManager : ICategoriesManager
    {
        public bool GetCategoryList(ref List<ICategoryInfo> listCategoryInfo)
        {
            // The ref list is handed on as out, so whatever list the caller passes is never read
            // and is replaced by the controller's result.
            return BWCServiceController.GetCategoryList(out listCategoryInfo, true);
        }

        public bool UpdateCategory(ICategoryInfo categoryInfo)
        {
            return BWCServiceController.UpdateCategory(categoryInfo, true);
        }

        public bool ClearCategories()
        {
            return BWCServiceController.ClearCategories(true);
        }
    }
}
