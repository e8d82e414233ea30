/*
 * Models a UI tree of appearance models, categories, pages, groups and params as change-notifying
 * objects. UiBaseData supplies the shared naming, visibility, ordering and Parent fields, and each
 * setter stores the value and then raises a change notification for bindings. A DbAppearanceModel
 * holds categories and pages, categories hold pages and nested categories, pages hold groups, and
 * groups hold nested groups and params. New groups take their page id and position from the parent
 * passed to the constructor, and GetData copies a group subtree, rebuilding nested groups but
 * sharing param objects.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using DBService.Common;

namespace DBService.DBData
{
    /// <summary>
    /// Setters raise notifications with no equality check, so assigning the current value still
    /// notifies listeners.
    /// </summary>
    public class UiBaseData:XmlStudioPropertyChanged
    {
        /// <summary>
        /// Plain auto-property: unlike the others it raises no change notification.
        /// </summary>
        public int OnlyId { get; set; }

        private int _id;

        public int Id
        {
            get { return _id; }
            set
            {
                _id = value;
                RaisePropertyChanged(() => Id);
            }
        }

        private string _nameCn;

        public string NameCn
        {
            get { return _nameCn; }
            set
            {
                _nameCn = value;
                RaisePropertyChanged(() => NameCn);
            }
        }

        private string _nameEn;

        public string NameEn
        {
            get { return _nameEn; }
            set
            {
                _nameEn = value;
                RaisePropertyChanged(() => NameEn);
            }
        }

        private string _descriptionCn;

        public string DescriptionCn
        {
            get { return _descriptionCn; }
            set
            {
                _descriptionCn = value;
                RaisePropertyChanged(() => DescriptionCn);
            }
        }

        private string _descriptionEn;

        public string DescriptionEn
        {
            get { return _descriptionEn; }
            set
            {
                _descriptionEn = value;
                RaisePropertyChanged(() => DescriptionEn);
            }
        }

        /// <summary>
        /// Each instance gets its own collection, filled from EnumDatas.ParamVisibles when it is
        /// constructed; it has no setter.
        /// </summary>
        private readonly ObservableCollection<string> _paramVisibleCollection = new ObservableCollection<string>(EnumDatas.ParamVisibles);

        public ObservableCollection<string> ParamVisibleCollection
        {
            get { return _paramVisibleCollection; }
        }

        private int _visible;

        public int Visible
        {
            get { return _visible; }
            set 
            { 
                _visible = value;
                // Raised by string name, unlike the other setters; renaming the property needs
                // this string changed too.
                RaisePropertyChanged("Visible");
            }
        }

        private int _index;

        public int Index
        {
            get { return _index; }
            set
            {
                _index = value;
                RaisePropertyChanged(() => Index);
            }
        }

        /// <summary>
        /// Untyped: the DbUiGroup constructor expects either a DbUiGroup or a DbUiPage here, and
        /// GetData copies the reference as is.
        /// </summary>
        public object Parent{ get;set;}
    }

    public class DbAppearanceModel : UiBaseData
    {
        private int _productId;

        public int ProductId
        {
            get { return _productId; }
            set
            {
                _productId = value;
                RaisePropertyChanged(() => ProductId);
            }
        }
        /// <summary>
        /// Declares its own Index with a separate field, hiding the inherited one: code holding
        /// this object as UiBaseData reads and writes the base field, so the two values can differ.
        /// </summary>
        private int _index;
        public int Index
        {
            get { return _index; }
            set
            {
                _index = value;
                RaisePropertyChanged(() => Index);
            }
        }

        private ObservableCollection<DbUiCategory> _categories = new ObservableCollection<DbUiCategory>();
        public ObservableCollection<DbUiCategory> Categories
        {
            get
            {
                return _categories;
            }
            set
            {
                _categories = value;
                RaisePropertyChanged(() => Categories);
            }
        }

        /// <summary>
        /// Pages placed on the model itself, beside its categories (DataBaseAdapter.GetCategory).
        /// </summary>
        private ObservableCollection<DbUiPage> _pages = new ObservableCollection<DbUiPage>();
        public ObservableCollection<DbUiPage> Pages
        {
            get
            {
                return _pages;
            }
            set
            {
                _pages = value;
                RaisePropertyChanged(() => Pages);
            }
        }
    }

    public class DbUiCategory: UiBaseData
    {
        private ObservableCollection<DbUiPage> _pages = new ObservableCollection<DbUiPage>();

        public ObservableCollection<DbUiPage> Pages
        {
            get
            {
                return _pages;
            }
            set
            {
                _pages = value;
                RaisePropertyChanged(() => Pages);
            }
        }

        private ObservableCollection<DbUiCategory> _childCategories = new ObservableCollection<DbUiCategory>();

        public ObservableCollection<DbUiCategory> ChildCategories
        {
            get
            {
                return _childCategories;
            }
            set
            {
                _childCategories = value;
                RaisePropertyChanged(() => ChildCategories);
            }
        }

        /// <summary>
        /// Shallow copy: the clone shares the same Pages, ChildCategories and
        /// ParamVisibleCollection instances, so adding a page to either one shows in both.
        /// </summary>
        public DbUiCategory SimpleClone()
        {
            return MemberwiseClone() as DbUiCategory;
        }
    }
    public class DbUiGroup : UiBaseData
    {
        private GroupType _type;
        private int _permissionType;
        private int _parentPageId;
        /// <summary>
        /// Plain public field with no change notification; both constructors start it at -1.
        /// </summary>
        public int BlockId;

        private ObservableCollection<DbUiGroup> _childGroups = new ObservableCollection<DbUiGroup>();
        /// <summary>
        /// Public field; GetData replaces it with a new dictionary holding the source group's
        /// entries.
        /// </summary>
        public Dictionary<int, int> ParamsIndexDic=new Dictionary<int, int>();

        public GroupType Type
        {
            get { return _type; }
            set
            {
                _type = value;
                RaisePropertyChanged(() => Type);
            }
        }

        public int PermissionType
        {
            get { return _permissionType; }
            set
            {
                _permissionType = value;
                RaisePropertyChanged(() => PermissionType);
            }
        }

        /// <summary>
        /// 所有组和参数的父类都是基础组;但是最顶层的父类：虽然是公共与信息交互则是页面
        /// </summary>
        public int ParentPageId
        {
            set
            {
                _parentPageId = value;
                RaisePropertyChanged(() => ParentPageId);
            }
            get
            {
                return _parentPageId;
            }
        }

        public ObservableCollection<DbUiGroup> ChildGroups
        {
            set
            {
                _childGroups = value;
                RaisePropertyChanged(() => ChildGroups);
            }
            get
            {
                return _childGroups;
            }
        }

        /// <summary>
        /// No initializer here; both constructors assign a new collection, and the setter also
        /// accepts null.
        /// </summary>
        private ObservableCollection<DBParam> _childParams;

        public ObservableCollection<DBParam> ChildParams
        {
            set
            {
                _childParams = value;
                RaisePropertyChanged(() => ChildParams);
            }
            get
            {
                return _childParams;
            }
        }

        public bool IsSaved { get; set; }
        /// <summary>
        /// Creates an unsaved Basic group with placeholder names and Id and BlockId of -1; Parent
        /// stays null, and ParentPageId and Index stay 0 unless the caller or GetData sets them.
        /// </summary>
        public DbUiGroup()
        {
            ChildGroups = new ObservableCollection<DbUiGroup>();
            ChildParams = new ObservableCollection<DBParam>();
            Type = GroupType.Basic;
            PermissionType = 0;
            IsSaved = false;
            NameCn = "新组";
            NameEn = "New Group";
            DescriptionCn = "无";
            DescriptionEn = "No";
            Visible = 0;
            BlockId = -1;
            Id = -1;
        }

        /// <summary>
        /// Same defaults, then places the group under parent without adding it to the parent's
        /// collection: Index is the parent's current child count, so a page with 3 groups gives
        /// Index 3, the next free position. A null parent throws at GetType, and a parent that is
        /// neither exactly DbUiGroup nor a DbUiPage fails the cast.
        /// </summary>
        public DbUiGroup(UiBaseData parent)
        {
            ChildGroups = new ObservableCollection<DbUiGroup>();
            ChildParams = new ObservableCollection<DBParam>();
            Type = GroupType.Basic;
            PermissionType = 0;
            IsSaved = false;
            NameCn = "新组";
            NameEn = "New Group";
            DescriptionCn = "无";
            DescriptionEn = "No";
            Visible = 0;
            Parent = parent;
            BlockId = -1;
            Id = -1;
            // Exact type test, so a subclass of DbUiGroup would go to the page branch.
            if (parent.GetType() == typeof (DbUiGroup))
            {
                // A nested group points at the same page as the group above it.
                _parentPageId = ((DbUiGroup)parent).ParentPageId;

                // ChildGroups can be null because its setter accepts any value; Index is then 0.
                if (((DbUiGroup) parent).ChildGroups == null)
                {
                    Index = 0;
                }
                else
                {
                    Index = ((DbUiGroup)parent).ChildGroups.Count();
                }
                // Children created under a Table or Table2D group become Popup instead of Basic.
                if(((DbUiGroup)parent).Type == GroupType.Table)
                {
                    Type = GroupType.Popup;
                }
                
                else if (((DbUiGroup)parent).Type == GroupType.Table2D)
                {
                    Type = GroupType.Popup;
                    
                    
                }
                
            }
            else
            {
                _parentPageId = parent.Id;
                Index = ((DbUiPage) parent).Groups.Count();
            }
        }

        /// <summary>
        /// Copies the source group's fields onto this one, Id included, so the copy carries the
        /// same Id. Params are copied as the same DBParam objects in a new collection; child groups
        /// are rebuilt recursively through CopyGroups. IsSaved and OnlyId are not copied.
        /// </summary>
        public void GetData(DbUiGroup group)
        {
            NameCn = group.NameCn;
            NameEn = group.NameEn;
            DescriptionCn = group.DescriptionCn;
            DescriptionEn = group.DescriptionEn;
            Visible = group.Visible;
            Parent = group.Parent;
            Type = group.Type;
            PermissionType = group.PermissionType;
            Index = group.Index;
            Id = group.Id;
            BlockId = group.BlockId;
            CopyParams(group.ChildParams);
            CopyGroups(group.ChildGroups);
            // For these types ParentPageId is taken from the parent page, or copied from the
            // source group when the parent is not a page.
            if(Type==GroupType.Table || Type==GroupType.Table2D || Type == GroupType.Basic)
            {
                // Type is assigned before this check, so the branch follows the source group's
                // type; for any other type ParentPageId keeps its previous value, which is 0 for a
                // group built with the default constructor.
                var parentPage = Parent as DbUiPage;
                ParentPageId = parentPage != null ? parentPage.Id : group.ParentPageId;
            }
            // A new dictionary, so later edits to either group's index map leave the other alone.
            ParamsIndexDic = new Dictionary<int, int>(group.ParamsIndexDic);
        }

        /// <summary>
        /// Always replaces ChildParams with a new collection, so a null source leaves an empty one
        /// rather than null; items are added by reference.
        /// </summary>
        public void CopyParams(ObservableCollection<DBParam> childParams)
        {
            ChildParams = new ObservableCollection<DBParam>();
            if (childParams == null) return;
            foreach (var childParam in childParams)
            {
                ChildParams.Add(childParam);
            }
        }

        /// <summary>
        /// Builds a new group per child through GetData, so the whole subtree is copied. Each
        /// copy's Parent is taken from the source child, so it still refers to the source's parent
        /// object rather than this group.
        /// </summary>
        public void CopyGroups(ObservableCollection<DbUiGroup> childGroups)
        {
            ChildGroups = new ObservableCollection<DbUiGroup>();
            if (childGroups == null) return;
            foreach (var childGroup in childGroups)
            {
                var group = new DbUiGroup();
                group.GetData(childGroup);
                ChildGroups.Add(group);
            }
        }
    }

    public class DbUiPage : UiBaseData
    {
        private int _parentCategoryId;

        private ObservableCollection<DbUiGroup> _groups = new ObservableCollection<DbUiGroup>();

        public ObservableCollection<DbUiGroup> Groups
        {
            get
            {
                return _groups;
            }
            set
            {
                _groups = value;
                RaisePropertyChanged(() => Groups);
            }
        }

        public int ParentCategoryId
        {
            set
            {
                _parentCategoryId = value;
                RaisePropertyChanged(() => ParentCategoryId);
            }
            get
            {
                return _parentCategoryId;
            }
        }
        /// <summary>
        /// Shallow copy: the clone shares the same Groups collection and group objects with this
        /// page.
        /// </summary>
        public DbUiPage SimpleClone()
        {
            return MemberwiseClone() as DbUiPage;
        }

    }
}
