/*
 * Provides the Entity Framework context for the XMLStudio database. The model comes from designer
 * metadata named in the configuration, not from code. Each DbSet property gives queries and change
 * tracking over one entity set. Callers either construct a context themselves or share one through
 * GetInstance.
 */
using System.Data.Entity;
using System.Data.Entity.Infrastructure;

namespace DBService.Entities
{
    public class XMLStudioDataEntities : DbContext
    {
        /// <summary>
        /// Holds the context that GetInstance hands out. Every caller gets the same object, so
        /// entities tracked and changes left pending by one caller are seen by the next, and are
        /// saved by whichever caller calls SaveChanges.
        /// </summary>
        static XMLStudioDataEntities _xmlStudioDataEntities = null;

        /// <summary>
        /// Lazily creates the shared context with the default constructor on the first call, then
        /// returns that same object on every later call.
        /// </summary>
        public static XMLStudioDataEntities GetInstance()
        {
            // The check and the assignment are two separate steps, so only the first call that
            // finds the field null builds the context.
            if (_xmlStudioDataEntities == null)
                _xmlStudioDataEntities = new XMLStudioDataEntities();
            return _xmlStudioDataEntities;
        }

        /// <summary>
        /// The "name=" prefix makes DbContext look up a connection string of that name in the
        /// application configuration file and fail if it is absent. That entry is expected to carry
        /// the entity model metadata.
        /// </summary>
        public XMLStudioDataEntities()
            : base("name=XMLStudioDataEntities")
        {
        }

        /// <summary>
        /// The argument is passed through unchanged, as either a connection string or a "name="
        /// key. It must reference the entity model metadata; a plain database connection string
        /// makes EF build the model from code, which reaches OnModelCreating and throws.
        /// </summary>
        public XMLStudioDataEntities(string connectiongString)
            : base(connectiongString)
        {
        }

        /// <summary>
        /// EF calls this only when it must build the model from code conventions rather than from
        /// the designer metadata.
        /// </summary>
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Throwing here stops EF from silently inventing a model that may not match the
            // database. It surfaces a missing or wrong metadata connection string as soon as the
            // context is first used.
            throw new UnintentionalCodeFirstException();
        }

        /// <summary>
        /// DbContext fills every public DbSet property with a settable setter when the context is
        /// constructed, so these sets are never null on a fresh instance.
        /// </summary>
        public DbSet<BlockEntity> BlockEntities { get; set; }
        public DbSet<BlockFolderEntity> BlockFolderEntities { get; set; }
        public DbSet<BlockFolderLinkEntity> BlockFolderLinkEntities { get; set; }
        public DbSet<BlockParamLinkEntity> BlockParamLinkEntities { get; set; }
        public DbSet<ConfigurationEntity> ConfigurationEntities { get; set; }
        public DbSet<DBVersionEntity> DBVersionEntities { get; set; }
        public DbSet<DefaultRangeValueEntity> DefaultRangeValueEntities { get; set; }
        public DbSet<DimenDataConditionEntity> DimenDataConditionEntities { get; set; }
        public DbSet<FileEntity> FileEntities { get; set; }
        public DbSet<FileBlockLinkEntity> FileBlockLinkEntities { get; set; }
        public DbSet<FileFolderEntity> FileFolderEntities { get; set; }
        public DbSet<FileFolderLinkEntity> FileFolderLinkEntities { get; set; }
        public DbSet<GlobalMaxIdEntity> GlobalMaxIdEntities { get; set; }
        public DbSet<LinkInitiativeConditionEntity> LinkInitiativeConditionEntities { get; set; }
        public DbSet<LinkInitiativeParamEntity> LinkInitiativeParamEntities { get; set; }
        public DbSet<LinkMainEntity> LinkMainEntities { get; set; }
        public DbSet<LinkModelNumberEntity> LinkModelNumberEntities { get; set; }
        public DbSet<LinkPassivityParamEntity> LinkPassivityParamEntities { get; set; }
        public DbSet<LinkPassivityResultEntity> LinkPassivityResultEntities { get; set; }
        public DbSet<LinkRecordEntity> LinkRecordEntities { get; set; }
        public DbSet<ModelNumberDefaultGroupLinkEntity> ModelNumberDefaultGroupLinkEntities { get; set; }
        public DbSet<ModelNumberDescriptionEntity> ModelNumberDescriptionEntities { get; set; }
        public DbSet<ModelNumberEnableGroupLinkEntity> ModelNumberEnableGroupLinkEntities { get; set; }
        public DbSet<ModelNumberMainGroupEntity> ModelNumberMainGroupEntities { get; set; }
        public DbSet<ModelNumberRangeGroupLinkEntity> ModelNumberRangeGroupLinkEntities { get; set; }
        public DbSet<ModelNumberTypeRuleEntity> ModelNumberTypeRuleEntities { get; set; }
        public DbSet<ModelNumberVisibleGroupLinkEntity> ModelNumberVisibleGroupLinkEntities { get; set; }
        public DbSet<MultiLanguageLinkEntity> MultiLanguageLinkEntities { get; set; }
        public DbSet<NoteBlockEntity> NoteBlockEntities { get; set; }
        public DbSet<NoteFileEntity> NoteFileEntities { get; set; }
        public DbSet<NoteParamEntity> NoteParamEntities { get; set; }
        public DbSet<NoteProductEntity> NoteProductEntities { get; set; }
        public DbSet<OneDimenDataEntity> OneDimenDataEntities { get; set; }
        public DbSet<OperateLogEntity> OperateLogEntities { get; set; }
        public DbSet<PageTypeEntity> PageTypeEntities { get; set; }
        public DbSet<ParamEntity> ParamEntities { get; set; }
        public DbSet<ParamBussinessTypeEntity> ParamBussinessTypeEntities { get; set; }
        public DbSet<ParamBussinessTypeLinkEntity> ParamBussinessTypeLinkEntities { get; set; }
        public DbSet<ParamParamLinkEntity> ParamParamLinkEntities { get; set; }
        public DbSet<ProductEntity> ProductEntities { get; set; }
        public DbSet<ProductFileLinkEntity> ProductFileLinkEntities { get; set; }
        public DbSet<ProductFolderEntity> ProductFolderEntities { get; set; }
        public DbSet<ProductFolderLinkEntity> ProductFolderLinkEntities { get; set; }
        public DbSet<ProductModelNumberListEntity> ProductModelNumberListEntities { get; set; }
        public DbSet<TableTwoDimenLinkDataEntity> TableTwoDimenLinkDataEntities { get; set; }
        public DbSet<TableTwoDLinkDataEntity> TableTwoDLinkDataEntities { get; set; }
        public DbSet<TwoAndOneDimenLinkEntity> TwoAndOneDimenLinkEntities { get; set; }
        public DbSet<TwoDimenAliasLinkEntity> TwoDimenAliasLinkEntities { get; set; }
        public DbSet<TwoDimenDataEntity> TwoDimenDataEntities { get; set; }
        public DbSet<UiAppearanceModelEntity> UiAppearanceModelEntities { get; set; }
        public DbSet<UiCategoriesLinkEntity> UiCategoriesLinkEntities { get; set; }
        public DbSet<UiCategoryEntity> UiCategoryEntities { get; set; }
        public DbSet<UiCategoryPageLinkEntity> UiCategoryPageLinkEntities { get; set; }
        public DbSet<UiGroupEntity> UiGroupEntities { get; set; }
        public DbSet<UiGroupBlockLinkEntity> UiGroupBlockLinkEntities { get; set; }
        public DbSet<UiGroupParamLinkEntity> UiGroupParamLinkEntities { get; set; }
        public DbSet<UiGroupsLinkEntity> UiGroupsLinkEntities { get; set; }
        public DbSet<UiModelCategoryLinkEntity> UiModelCategoryLinkEntities { get; set; }
        public DbSet<UiPageEntity> UiPageEntities { get; set; }
        public DbSet<UiPageGroupLinkEntity> UiPageGroupLinkEntities { get; set; }
        public DbSet<UserEntity> UserEntities { get; set; }
        
        /// <summary>
        /// This set and the next are written with a fully qualified type but behave like the
        /// others. Their entity types must exist in the metadata model, or using the set throws an
        /// error saying the type is not part of the model.
        /// </summary>
        public System.Data.Entity.DbSet<ModelNumberUILink> ModelNumberUILinks { get; set; }

        public System.Data.Entity.DbSet<ModelNumberUIMainGroup> ModelNumberUIMainGroups { get; set; }
    }
}
