/*
 * Holds the display state of a named category: its name, hidden and pinned flags, and a priority.
 * The public factory is the only way for code outside the assembly to build one. It uses the
 * name-only constructor, so the other fields start at their defaults.
 */
using KillerNetworkServiceLib;

namespace KillerService
{
    public class CategoryInfoFactory
    {
        /// <summary>
        /// Returns a new object on every call, so two calls with the same name give two separate
        /// objects. Hidden and Pinned start false and Priority starts at -1.
        /// </summary>
        public static ICategoryInfo CreateCategoryInfo(string strName)
        {
            return new CategoryInfo(strName);
        }
    }

    // 
    // This implements the ICategoryInfo type.  This type should not be directly created; always access via the CategoriesManager.
    //
    internal class CategoryInfo : ICategoryInfo
    {
        public string Name
        {
            get;
            set;
        }

        public bool Hidden
        {
            get;
            set;
        }

        public bool Pinned
        {
            get;
            set;
        }

        public int Priority
        {
            get;
            set;
        }

        internal CategoryInfo(string strName, bool bHidden, bool bPinned, int iPriority)
        {
            Name = strName;
            Hidden = bHidden;
            Pinned = bPinned;
            Priority = iPriority;
        }

        /// <summary>
        /// Chains to the full constructor with a priority of -1. The name-only constructor chains
        /// here in turn, so CategoryInfo("x") ends with Hidden false, Pinned false and Priority -1.
        /// </summary>
        internal CategoryInfo(string strName, bool bHidden, bool bPinned)
            : this(strName, bHidden, bPinned, -1)
        {
        }

        internal CategoryInfo(string strName)
            : this(strName, false, false)
        {
        }

        /// <summary>
        /// Copies all four properties from rhs, so later changes to either object do not affect the
        /// other. A null rhs throws on the first property read.
        /// </summary>
        internal CategoryInfo(CategoryInfo rhs)
        {
            Name = rhs.Name;
            Hidden = rhs.Hidden;
            Pinned = rhs.Pinned;
            Priority = rhs.Priority;
        }

    }
}
