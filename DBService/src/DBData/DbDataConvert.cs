/*
 * Maps data-access entity records to the service's DB/Db/Ui model objects, and maps a few UI and
 * model-number types back again, mostly by copying fields one to one. Several overloads also turn
 * foreign ids into full objects. The file conversion queries note and link tables through the
 * shared DbOperation instance. Link-parameter, two-dimensional-table and log conversions search
 * the in-memory collections of the DBDataService and DBLogService singletons. A lookup that finds
 * nothing leaves its property unset, except in the two-dimensional table link, which is then
 * dropped. Many overloads return null for null input; the rest read members at once.
 */
namespace DBService.DBData
{
    using System;
    using System.Linq;
    using DBService.DBData.LinkRelationOnly;
    using DBService.Services;
    using XMLStudio.DBService.DAL;
    using Entity = XMLStudio.DBService.DAL.Entities;
    using UiEntity = XMLStudio.DBService.DAL.Entities;

    /// <summary>
    /// 数据库中的对象转换为界面中的对象
    /// </summary>
    public static class DbDataConvert
    {
        /// <summary>
        /// Shared data-access object from DbOperation.GetInstance(), fetched once when the class is
        /// initialised; only the full file conversion uses it, to query note and link records.
        /// </summary>
        private static readonly DbOperation Entities = DbOperation.GetInstance();

        /// <summary>
        /// Holds the in-memory Params, Files, Blocks and Versions collections that the link, table
        /// and log conversions search by id.
        /// </summary>
        private static readonly DBDataService DbDataService = DBDataService.GetDataService();

        /// <summary>
        /// Supplies the DBUsers collection used to resolve the user of an operate-log entry.
        /// </summary>
        private static readonly DBLogService DbLogServiceService = DBLogService.GetDataService();

        /// <summary>
        /// Copies every field, including OnlyId, into a new DbAppearanceModel; a null entity yields
        /// null.
        /// </summary>
        public static DbAppearanceModel Convert(Entity.UiAppearanceModel entity)
        {
            if (entity == null)
            {
                return null;
            }

            var da = new DbAppearanceModel
            {
                OnlyId = entity.OnlyId,
                Id = entity.Id,
                NameCn = entity.NameCn,
                NameEn = entity.NameEn,
                ProductId = entity.ProductId,
                Index = entity.Index,
                DescriptionCn = entity.DescriptionCn,
                DescriptionEn = entity.DescriptionEn,
                Visible = entity.Visible
            };
            return da;
        }

        /// <summary>
        /// Reverse of the entity-to-model copy. OnlyId is not assigned here, so the new entity
        /// keeps its type's default for that field.
        /// </summary>
        public static Entity.UiAppearanceModel Convert(DbAppearanceModel dbData)
        {
            if (dbData == null)
            {
                return null;
            }

            var da = new Entity.UiAppearanceModel
            {
                Id = dbData.Id,
                NameCn = dbData.NameCn,
                NameEn = dbData.NameEn,
                ProductId = dbData.ProductId,
                Index = dbData.Index,
                DescriptionCn = dbData.DescriptionCn,
                DescriptionEn = dbData.DescriptionEn,
                Visible = dbData.Visible
            };
            return da;
        }

        /// <summary>
        /// Field-for-field copy of a category. Categories, pages and groups share the same id,
        /// bilingual name and description, and visibility fields, so the next overloads follow the
        /// same pattern.
        /// </summary>
        public static DbUiCategory Convert(Entity.UiCategory entity)
        {
            if (entity == null)
            {
                return null;
            }

            var da = new DbUiCategory
                {
                    Id = entity.Id,
                    NameCn = entity.NameCn,
                    NameEn = entity.NameEn,
                    DescriptionCn = entity.DescriptionCn,
                    DescriptionEn = entity.DescriptionEn,
                    Visible = entity.Visible
                };
            return da;
        }

        public static Entity.UiCategory Convert(DbUiCategory dbData)
        {
            if (dbData == null)
            {
                return null;
            }

            var da = new Entity.UiCategory
            {
                Id = dbData.Id,
                NameCn = dbData.NameCn,
                NameEn = dbData.NameEn,
                DescriptionCn = dbData.DescriptionCn,
                DescriptionEn = dbData.DescriptionEn,
                Visible = dbData.Visible
            };
            return da;
        }

        /// <summary>
        /// Same six-field copy as for categories, applied to a page.
        /// </summary>
        public static DbUiPage Convert(Entity.UiPage entity)
        {
            if (entity == null)
            {
                return null;
            }

            var da = new DbUiPage
                {
                    Id = entity.Id,
                    NameCn = entity.NameCn,
                    NameEn = entity.NameEn,
                    DescriptionCn = entity.DescriptionCn,
                    DescriptionEn = entity.DescriptionEn,
                    Visible = entity.Visible
                };
            return da;
        }

        public static Entity.UiPage Convert(DbUiPage dbData)
        {
            if (dbData == null)
            {
                return null;
            }

            var da = new Entity.UiPage
            {
                Id = dbData.Id,
                NameCn = dbData.NameCn,
                NameEn = dbData.NameEn,
                DescriptionCn = dbData.DescriptionCn,
                DescriptionEn = dbData.DescriptionEn,
                Visible = dbData.Visible
            };
            return da;
        }

        public static DbUiGroup Convert(Entity.UiGroup entity)
        {
            if (entity == null)
            {
                return null;
            }

            // The stored GroupType int is cast to the GroupType enum. The cast does not check the
            // value, so an int with no named member still converts, and the reverse overload
            // returns it unchanged.
            var da = new DbUiGroup
                {
                    Id = entity.Id,
                    NameCn = entity.NameCn,
                    NameEn = entity.NameEn,
                    DescriptionCn = entity.DescriptionCn,
                    DescriptionEn = entity.DescriptionEn,
                    Visible = entity.Visible,
                    Type = (GroupType)entity.GroupType,
                    PermissionType = entity.PermissionType
                };
            return da;
        }

        public static Entity.UiGroup Convert(DbUiGroup dbData)
        {
            if (dbData == null)
            {
                return null;
            }

            // (int)dbData.Type writes the enum back as its underlying number, matching the cast in
            // the entity-to-model overload.
            var da = new Entity.UiGroup()
                {
                    Id = dbData.Id,
                    NameCn = dbData.NameCn,
                    NameEn = dbData.NameEn,
                    DescriptionCn = dbData.DescriptionCn,
                    DescriptionEn = dbData.DescriptionEn,
                    GroupType = (int)dbData.Type,
                    Visible = dbData.Visible,
                    PermissionType = dbData.PermissionType
                };
            return da;
        }

        /// <summary>
        /// Extension conversion with no null check, so a null entity throws NullReferenceException
        /// on the first member read. The CPS default count falls back to the general one:
        /// defalut_count_cps null with default_count 8 gives DefaultDataCountCps 8.
        /// </summary>
        public static DBBlock Convert(this Entity.Block entity)
        {
          var da =  new DBBlock
                {
                    AliasCn = entity.alias_cn,
                    AliasEn = entity.alias_en,
                    BlockId = entity.block_id,
                    DeleteFlag = entity.delete_flag,
                    XLength = entity.x_length,
                    YLength = entity.y_length,
                    Id = entity.id,
                    Size = entity.size,
                    BlockType = entity.block_type,
                    DefaultDataCount = entity.default_count,
                    DefaultDataCountCps = entity.defalut_count_cps ?? entity.default_count,
                    Visible = entity.visible,
                    BlockVer = entity.block_ver,
                    IsAssist = entity.isassist
                };
            return da;
        }

        /// <summary>
        /// Note blocks, params, products and files share the same four columns, so the four note
        /// overloads build identical DBNote objects. None of them checks for null.
        /// </summary>
        public static DBNote Convert(Entity.NoteBlock entity)
        {
            return  new DBNote
                {
                    NoteId = entity.note_id,
                    Time = entity.time,
                    Name = entity.name,
                    DetailContent = entity.detail_content
                };
        }

        public static DBNote Convert(Entity.NoteParam entity)
        {
            return new DBNote
            {
                NoteId = entity.note_id,
                Time = entity.time,
                Name = entity.name,
                DetailContent = entity.detail_content
            };
        }

        public static DBNote Convert(this Entity.NoteProduct entity)
        {
            return new DBNote
            {
                NoteId = entity.note_id,
                Time = entity.time,
                Name = entity.name,
                DetailContent = entity.detail_content
            };
        }

        public static DBNote Convert(this Entity.NoteFile entity)
        {
            return new DBNote
            {
                NoteId = entity.note_id,
                Time = entity.time,
                Name = entity.name,
                DetailContent = entity.detail_content
            };
        }

        /// <summary>
        /// Both alias columns are trimmed of leading and trailing whitespace, so " Speed " becomes
        /// "Speed". A null alias throws on Trim, as does a null entity.
        /// </summary>
        public static DBParam Convert(this Entity.Param entity)
        {
            var db = new DBParam
                {
                    AliasEn = entity.alias_en.Trim(),
                    AliasCn = entity.alias_cn.Trim(),
                    DefaultValueEn = entity.default_value_en,
                    DeleteFlag = entity.delete_flag,
                    Description = entity.description,
                    Id = entity.id,
                    Len = entity.len,
                    ParamId = entity.param_id,
                    ParamUnit = entity.param_unit,
                    DataUnitType = entity.data_unit_type,
                    BitFlag = entity.bit_flag,
                    Visible = entity.visible,
                    ParamType = entity.paramType,
                    IdentityFlag = entity.identity_flag,
                    DuplicationFlag = entity.duplication_flag,
                    DefaultValueCn = entity.default_value_cn,
                    ParamUnitCn = entity.param_unit_cn,
                    DescriptionEn = entity.description_en,
                    CanBeNull = entity.canbenull,
                    BusinessDescription = entity.business_description
                };
            return db;
        }

        /// <summary>
        /// Lighter file conversion for use inside the assembly: it copies the row without loading
        /// notes or folder and product positions. When CommonData.dbVersionMapperType is 0, the
        /// export type repeats file_type; any other value takes the separate fileexport_type
        /// column.
        /// </summary>
        internal static DBFile CpsConvert(this Entity.File entity)
        {
             
                var db = new DBFile
                {
                    FileId = entity.file_id,
                    Id = entity.id,
                    Name = entity.name,
                    Description = entity.description,
                    CpsNoReadFlag = entity.cps_no_read_flag,
                    ApNoReadFlag = entity.ap_no_read_flag,
                    FileType = entity.file_type,
                    Visible = entity.visible,
                    IsAttachment = entity.IsAttachMent
                };

                if (CommonData.dbVersionMapperType == 0)
                {
                    db.ExportFileType = entity.file_type;
                }
                else
                {
                    db.ExportFileType = entity.fileexport_type;
                }
                return db;
        }
        /// <summary>
        /// Full file conversion. It copies the row, always taking fileexport_type as the export
        /// type, then attaches the file's notes and its positions in its folder and product. Each
        /// call runs three extra queries through the shared DbOperation instance.
        /// </summary>
        public static DBFile Convert(this Entity.File entity)
        {
            var db = new DBFile
                {
                    FileId = entity.file_id,
                    Id = entity.id,
                    Name = entity.name,
                    Description = entity.description,
                    CpsNoReadFlag = entity.cps_no_read_flag,
                    ApNoReadFlag = entity.ap_no_read_flag,
                    FileType = entity.file_type,
                    Visible = entity.visible,
                    IsAttachment = entity.IsAttachMent,
                    ExportFileType = entity.fileexport_type
                };


            // NoteFile records are fetched through QueryAllRecords and filtered by file_id in
            // memory. Each match becomes a DBNote through the NoteFile overload, in the order the
            // query returns them.
            var notes = Entities.Query.QueryAllRecords<Entity.NoteFile>().Where(x => x.file_id == entity.file_id).ToList();
            if (notes.Any())
            {
                foreach (var note in notes)
                {
                    db.Notes.Add(Convert(note));
                }
            }
            // Only the first folder link that matches this file is used; with no link, FolderIndex
            // keeps its default.
            var folderLink = Entities.Query.QueryAllRecords<Entity.FileFolderLink>().FirstOrDefault(x => x.file_id == entity.file_id);
            if (folderLink != null)
            {
                db.FolderIndex = folderLink.index;
            }
            // The product position follows the same rule: only the first ProductFileLink match
            // counts, otherwise ProductIndex is left unset.
            var productLink =  Entities.Query.QueryAllRecords<Entity.ProductFileLink>().FirstOrDefault(x => x.file_id == entity.file_id);
            if (productLink != null)
            {
                db.ProductIndex = productLink.index;
            }

            return db;
        }

        /// <summary>
        /// Plain copy of the product row, with the entity's type column becoming ProductType; there
        /// is no null check.
        /// </summary>
        public static DBProduct Convert(this Entity.Product entity)
        {
                var da = new DBProduct
                    {
                        ProductId = entity.product_id,
                        Id = entity.id,
                        NameEn = entity.nameEn,
                        NameCn = entity.nameCn,
                        ProductType = entity.type,
                        Description = entity.description
                    };
                return da;
        }

        /// <summary>
        /// The three folder kinds differ only in their id column, and each maps it to FolderId, so
        /// callers get one folder shape for files, products and blocks.
        /// </summary>
        public static DBFolder Convert(Entity.FileFolder entity)
        {
	        return new DBFolder()
	        {
                FolderId = entity.file_folder_id,
                SubFolder = entity.sub_folder,
                Name = entity.name,
                Index = entity.index
	        };
        }

        public static DBFolder Convert(Entity.ProductFolder entity)
        {
            return new DBFolder()
            {
                FolderId = entity.product_folder_id,
                SubFolder = entity.sub_folder,
                Name = entity.name,
                Index = entity.index
            };
        }

        public static DBFolder Convert(Entity.BlockFolder entity)
        {
            return new DBFolder()
                {
                    FolderId = entity.block_folder_id,
                    SubFolder = entity.sub_folder,
                    Name = entity.name,
                    Index = entity.index
                };
        }

        /// <summary>
        /// SourceType is set to 0 for values read from the default range table. The model-number
        /// variant ConvertToDbDefaultRangeValue assigns neither SourceType nor DifVersion.
        /// </summary>
        public static DbDefaultRangeValue Convert(Entity.DefaultRangeValue entity)
        {
            var db = new DbDefaultRangeValue
                {
                    DefaultRangeValuId = entity.default_range_value_id,
                    ParamId = entity.param_id,
                    LanguageType = entity.language_type,
                    RangeValue = entity.range_value,
                    RangePrefix  = entity.prefix,
                    DifVersion = entity.different_version,
                    Index = entity.Index,
                    SourceType = 0
                };
            return db;
        }

        /// <summary>
        /// The entity's link_id becomes Id, and link_main_id becomes LinkMainId; the two are
        /// separate columns.
        /// </summary>
        public static DbLinkRelationMain Convert(Entity.LinkMain entity)
        {
            var db = new DbLinkRelationMain
                {
                    LinkMainId = entity.link_main_id,
                    Id = entity.link_id,
                    LinkRelationType = entity.link_relation_type,
                    InitiativeLogicType = entity.initiative_logic_type,
                    PassivityLogicType = entity.passivity_logic_type,
                    SavedPerson = entity.saved_person,
                    LinkTitle = entity.link_title,
                    ComplexDesCription = entity.complex_description
                };
            // time is nullable. When it is empty, SavedTime keeps the model's default instead of
            // throwing.
            if (entity.time != null)
            {
                db.SavedTime = entity.time.Value;
            }
          
            return db;
        }

        /// <summary>
        /// Looks up param_id in DbDataService.Params and wraps the match in a new DBParam. With no
        /// match, InitiativeParam stays unset, but the index and logic type are still copied.
        /// </summary>
        public static DbLinkInitiativeParam Convert(Entity.LinkInitiativeParam entity)
        {
            if (entity == null)
            {
                return null;
            }
            var db = new DbLinkInitiativeParam
                {
                    LinkInitiativeParamId = entity.link_initiative_param_id,
                    LinkMainId = entity.link_main_id,
                };
            var param = DbDataService.Params.FirstOrDefault(x => x.ParamId == entity.param_id);
            if (param != null)
            {
                db.InitiativeParam = new DBParam(param);
            }
            db.ParamIndex = entity.param_index;
            db.ConditionsLogicType = entity.condition_logic_type;
            return db;
        }    
        /// <summary>
        /// Copies one initiative condition. InitiativeId carries link_initiative_param_id, which
        /// ties the condition to its DbLinkInitiativeParam.
        /// </summary>
        public static DbLinkInitiativeCondition Convert(Entity.LinkInitiativeCondition entity)
        {
            if (entity == null)
            {
                return null;
            }
            var db = new DbLinkInitiativeCondition
                {
                    LinkInitiativeConditionId = entity.link_condition_id,
                    InitiativeId = entity.link_initiative_param_id,
                    ConditionIndex = entity.condition_index,
                    ConditionSelfLogicType = entity.condition_self_logic,
                    LinkType = entity.link_type,
                    Condition = entity.condition
                };

            return db;
        }

        /// <summary>
        /// Mirror of the initiative-param conversion. Here the same condition_logic_type column
        /// goes into LinkResultsLogicType.
        /// </summary>
        public static DbLinkPassivityParam Convert(Entity.LinkPassivityParam entity)
        {
            if (entity == null)
            {
                return null;
            }
            var db = new DbLinkPassivityParam
            {
                LinkPassivityParamId = entity.link_passivity_param_id,
                LinkMainId = entity.link_main_id,
            };
            var param = DbDataService.Params.FirstOrDefault(x => x.ParamId == entity.param_id);
            if (param != null)
            {
                db.PassivityParam = new DBParam(param);
            }
            db.ParamIndex = entity.param_index;
            db.LinkResultsLogicType = entity.condition_logic_type;
            return db;
        }

        /// <summary>
        /// PassivityId carries link_passivity_param_id, which ties each result to its passivity
        /// param; the other fields are copied as they are.
        /// </summary>
        public static DbLinkPassivityResult Convert(Entity.LinkPassivityResult entity)
        {
            if (entity == null)
            {
                return null;
            }
            var db = new DbLinkPassivityResult
                {
                    LinkPassivityResultId = entity.link_result_id,
                    PassivityId = entity.link_passivity_param_id,
                    ResultIndex = entity.result_index,
                    ResultSelfLogicType = entity.result_self_logic,
                    LinkResultType = entity.link_result_type,
                    LinkResult = entity.result
                };


            return db;
        }

        /// <summary>
        /// CpsVersionData is created in the initializer before SetCpsVersionData is called on it,
        /// because the call needs an instance to work on. The cps_version column is passed to it as
        /// it is.
        /// </summary>
        public static DbLinkRecord Convert(Entity.LinkRecord entity)
        {
            if (entity== null)
            {
                return null;
            }
            var db = new DbLinkRecord
                {
                    LinkRecordId = entity.link_record_id,
                    LinkMainId = entity.link_main_id,
                    UsedTo = entity.use_to,
                    Description = entity.description,
                    EditPerson = entity.edit_person,
                    RespondPerson = entity.respond_person,
                    CpsVersionData = new CpsVersionData()
                };

            db.CpsVersionData.SetCpsVersionData(entity.cps_version);
            // When time is empty, Time keeps its default.
            if (entity.time != null)
            {
                db.Time = entity.time.Value;
            }
           
           
       

            return db;
        }

        /// <summary>
        /// Copies one model number and its logic type for a link main entry; a null entity yields
        /// null.
        /// </summary>
        public static  DbLinkModelNumber Convert(Entity.LinkModelNumber entity)
        {
            if (entity == null)
            {
                return null;
            }
            var db = new DbLinkModelNumber
                {
                    LinkModelNumberId = entity.link_modelnumber_id,
                    LinkMainId = entity.link_main_id,
                    ModelNumber = entity.model_number,
                    ModelNumberLogicType = entity.model_number_logic_type
                };


            return db;
        }    
        /// <summary>
        /// Extension over DBVersion rows that copies version numbers, description and the
        /// is_current flag; a null entity yields null.
        /// </summary>
        public static DbVersion Convert(this Entity.DBVersion entity)
        {
            if (entity == null)
            {
                return null;
            }
            var db = new DbVersion
                {
                    DbVersionId = entity.dbversion_id,
                    Id = entity.id,
                    Type = entity.type,
                    DbStructureVersion = entity.db_structure_version,
                    RcdbVersion= entity.rcdb_version,
                    ProgramVersion = entity.program_version,
                    Description = entity.description,
                    IsCurrent =   entity.is_current
                };
            return db;
        }

        /// <summary>
        /// Looks up the two files, two blocks and the name param by their ids in DbDataService's
        /// cached collections.
        /// </summary>
        public static UIDBTableTwoDlink Convert(this Entity.TableTwoDLinkData entity)
        {
            if (entity == null)
            {
                return null;
            }
            var db = new UIDBTableTwoDlink
                {
                    TableTwoDlinkDataId = entity.table_two_dlink_data_id,
                    TwoDimenFile = DbDataService.Files.FirstOrDefault(f => f.FileId == entity.two_dimen_file_id),
                    TwoDimenBlock =
                        DbDataService.Blocks.FirstOrDefault(x => x.BlockId == entity.two_dimen_block_id),
                    OneDimenFile = DbDataService.Files.FirstOrDefault(f => f.FileId == entity.one_dimen_file_id),
                    OneDimenBlock =
                        DbDataService.Blocks.FirstOrDefault(x => x.BlockId == entity.one_dimen_block_id),
                    OneDimennameparam =
                        DbDataService.Params.FirstOrDefault(x => x.ParamId == entity.one_dimen_name_param_id)
                };
            // All-or-nothing: if any of the five lookups fails, the whole link is discarded and
            // null is returned. Callers therefore never get a partly resolved link.
            if (db.TwoDimenFile == null || db.TwoDimenBlock == null || db.OneDimenFile == null ||
                db.OneDimenBlock == null || db.OneDimennameparam == null)
            {
                return null;
            }
            return db;
        }

        /// <summary>
        /// create_time must hold a value, because reading .Value on an empty nullable throws
        /// InvalidOperationException.
        /// </summary>
        public static DBUser Convert(Entity.User entity)
        {
            if (entity == null)
            {
                return null;
            }
            var db = new DBUser
                {
                    UserId = entity.user_id,
                    Name = entity.name,
                    IpAddress = entity.ip_address,
                    CreateTime = entity.create_time.Value
                };
            return db;
        }

        /// <summary>
        /// The user is looked up in DbLogService.DBUsers and the version in DbDataService.Versions.
        /// Either stays null when no id matches, while the remaining fields are still copied.
        /// </summary>
        public static DBOperateLog Convert(Entity.OperateLog entity)
        {
            if (entity == null)
            {
                return null;
            }
            var db = new DBOperateLog
                {
                    OperateLogId = entity.operate_log_id,
                    DataId = entity.data_id,
                    DataName = entity.data_name,
                    User = DbLogServiceService.DBUsers.FirstOrDefault(x => x.UserId == entity.user_id),
                    DbVersion = DbDataService.Versions.FirstOrDefault(x => x.DbVersionId == entity.dbversion_id),
                    OperateTime = entity.operate_time,
                    ChangeDataString = entity.operate_detail,
                    BussinessType = entity.business_type,
                    SubBussinessType = entity.su_business_type
                };
            return db;
        }

        /// <summary>
        /// A model-number main group row becomes a ModelNumberCondition keyed by
        /// model_number_main_group_id; a null entity yields null.
        /// </summary>
        public static ModelNumberCondition Convert(Entity.ModelNumberMainGroup entity)
        {
            if (entity == null)
            {
                return null;
            }

            return new ModelNumberCondition
                {
                    PrimeryKeyId = entity.model_number_main_group_id,
                    StartIndex = entity.start_index,
                    Length = entity.length,
                    Value = entity.value,
                    ParamId = entity.param_id
                };
        }

        /// <summary>
        /// Copies the group's two default values, its param id and the reserve column into a new
        /// link object.
        /// </summary>
        public static DbModelNumberDefaultGroupLink Convert(Entity.ModelNumberDefaultGroupLink entity)
        {
            if (entity == null)
            {
                return null;
            }
            return new DbModelNumberDefaultGroupLink()
                {
                    ModelNumberDefaultGroupLinkId = entity.model_number_default_group_link_id,
                    ModelNumberGroupId =  entity.model_number_group_id,
                    ParamId = entity.param_id,
                    DefaultValueCn = entity.default_cn,
                    DefaultValueEn = entity.default_en,
                    Reserve =  entity.reserve
                };
        }

        /// <summary>
        /// Carries only the group id, param id and visibility; default_group_id fills
        /// ModelNumberGroupId.
        /// </summary>
        public static DbModelNumberVisibleGroupLink Convert(Entity.ModelNumberVisibleGroupLink entity)
        {
            if (entity == null)
            {
                return null;
            }
            return new DbModelNumberVisibleGroupLink()
                {
                    ModelNumberGroupId = entity.default_group_id,
                    ParamId = entity.param_id,
                    IsVisible =  entity.is_visible
                };
        }
        
        /// <summary>
        /// As in the visible-group overload, default_group_id becomes ModelNumberGroupId. Prefix,
        /// range value, language and index are copied as they are.
        /// </summary>
        public static DbModelNumberRangeGroupLink Convert(Entity.ModelNumberRangeGroupLink entity)
        {
            if (entity == null)
            {
                return null;
            }

            return new DbModelNumberRangeGroupLink
            {
                ParamId = entity.param_id,
                LanguageType = entity.language_type,
                ModelNumberGroupId = entity.default_group_id,
                ModelNumberRangeGroupLinkId = entity.model_number_range_group_link_id,
                Prefix = entity.prefix,
                RangeValue = entity.range_value,
                Index = entity.Index
            };
        }
        /// <summary>
        /// Turns a model-number range row into the general range-value model, reusing
        /// model_number_range_group_link_id as DefaultRangeValuId. There is no null check.
        /// </summary>
        public static DbDefaultRangeValue ConvertToDbDefaultRangeValue(Entity.ModelNumberRangeGroupLink entity)
        {
            var db = new DbDefaultRangeValue
            {
                DefaultRangeValuId = entity.model_number_range_group_link_id,
                ParamId = entity.param_id,
                LanguageType = entity.language_type,
                RangeValue = entity.range_value,
                RangePrefix = entity.prefix,
                Index = entity.Index
            };
            return db;
        }

        /// <summary>
        /// Copies the description of one model-number item; a null entity yields null.
        /// </summary>
        public static DbModelNumberDescription Convert(Entity.ModelNumberDescription entity)
        {
            if ( entity == null)
            {
                return null;
            }

            return new DbModelNumberDescription
                {
                    ModelNumberItemId = entity.modelnumberitem_id,
                    SubTypeNameCn = entity.subtype_namecn,
                    SubTypeNameEn = entity.subtype_nameen,
                    SeriesName = entity.series_name,
                    ModelDescription = entity.model_description,
                    ModelNumber = entity.model_number
                };
        }

        /// <summary>
        /// relatedUI_id maps to AffectedId and related_property_type to PropertyType. The reverse
        /// overload maps the same five fields back, so a round trip keeps them.
        /// </summary>
        public static UiModelNumberPropertyGroupLink Convert(Entity.ModelNumberUILink entity)
        {
            if (entity == null)
            {
                return null;
            }
            var db = new UiModelNumberPropertyGroupLink
                {
                    ModelNumberGroupId = entity.model_number_group_id,
                    AffectedId = entity.relatedUI_id,
                    PropertyType = entity.related_property_type,
                    PropertyValue = entity.property_value,
                    LinkType = entity.link_type
                };
            return db;
        }

        public static Entity.ModelNumberUILink Convert(UiModelNumberPropertyGroupLink dbObject)
        {
            if (dbObject == null)
            {
                return null;
            }
            var db = new Entity.ModelNumberUILink
                {
                    model_number_group_id = dbObject.ModelNumberGroupId,
                    relatedUI_id = dbObject.AffectedId,
                    related_property_type = dbObject.PropertyType,
                    property_value = dbObject.PropertyValue,
                    link_type = dbObject.LinkType
                };
            return db;
        }

        /// <summary>
        /// UI main groups reuse ModelNumberCondition: id becomes PrimeryKeyId, and releted_id is
        /// carried in ParamId.
        /// </summary>
        public static ModelNumberCondition Convert(Entity.ModelNumberUIMainGroup  entity)
        {
            if (entity == null)
            {
                return null;
            }

            return new ModelNumberCondition
            {
                PrimeryKeyId = entity.id,
                StartIndex = entity.start_index,
                Length = entity.length,
                Value = entity.value,
                ParamId = entity.releted_id
            };
        }

        /// <summary>
        /// Builds a new UI main group from a condition, writing ParamId back to releted_id;
        /// PrimeryKeyId is not written to any field.
        /// </summary>
        public static Entity.ModelNumberUIMainGroup Convert(ModelNumberCondition dbObject, int  type)
        {
            if (dbObject == null)
            {
                return null;
            }
            return new Entity.ModelNumberUIMainGroup
                {
                    start_index = dbObject.StartIndex,
                    length = dbObject.Length,
                    value = dbObject.Value,
                    releted_id = dbObject.ParamId
                };
        }
    }
}
