/*
 * Maps between entity-layer classes, whose fields use lower_snake names, and the data-layer and UI
 * objects used elsewhere, through static Convert overloads that C# picks by argument type, plus
 * ConvertToX methods where one source type feeds several targets. Most methods copy fields one to
 * one. Some entity-to-data conversions also resolve stored ids into objects through three
 * singletons held in static fields, and the file conversion queries related note and link rows.
 * Those lookups read whatever the services hold at call time, and a lookup that finds nothing
 * leaves the reference null. Several data-to-entity conversions stamp modifytime with DateTime.Now
 * instead of copying it.
 */
using System;
using System.Linq;
using DBService.DBData.LinkRelationOnly;
using DBService.DBData.UIData;
using DBService.Entities;
using DBService.Services;


namespace DBService.DBData
{
    /// <summary>
    /// Holds only static members, so it serves as a function library and needs no instance; the
    /// only state the methods touch is the three shared service references below.
    /// </summary>
    public class DbDataConvert
    {
        /// <summary>
        /// Shared data context read only by Convert(FileEntity) to gather a file's notes and its
        /// folder and product link indexes; it is obtained once with the type and shared by every
        /// call.
        /// </summary>
        private static readonly XMLStudioDataEntities Entities = XMLStudioDataEntities.GetInstance();
        /// <summary>
        /// Source of the cached Versions, Params, Files and Blocks collections and of GetDbParam,
        /// which turn stored ids back into data-layer objects during entity-to-data conversion.
        /// </summary>
        private static readonly DBDataService DbDataService = DBDataService.GetDataService();
        /// <summary>
        /// Supplies the DBUsers collection that Convert(OperateLogEntity) searches to turn a log's
        /// user_id into a DBUser.
        /// </summary>
        private static readonly DBLogService DbLogServiceService = DBLogService.GetDataService();

        /// <summary>
        /// 通过实体层对象初始化数据层DbUser
        /// </summary>
        /// <param name="entity">实体层数据</param>
        public static DBUser Convert(UserEntity entity)
        {
            // A null entity yields null rather than throwing, so FirstOrDefault results can be
            // passed straight in.
            if (entity == null) return null;
            // create_time is read with .Value, so an entity whose create_time has no value throws
            // InvalidOperationException instead of producing a user.
            var dbUser = new DBUser()
            {
                UserId = entity.user_id,
                Name = entity.name,
                IpAddress = entity.ip_address,
                CreateTime = entity.create_time.Value
            };
            return dbUser;
        }

        /// <summary>
        /// 通过数据层对象初始化实体层UserEntity
        /// </summary>
        /// <param name="dbUser"></param>
        /// <returns></returns>
        public static UserEntity Convert(DBUser dbUser)
        {
            if (dbUser == null) return null;
            // The four fields mirror Convert(UserEntity), so a user's id, name, address and
            // creation time come back as they were read.
            var userEntity = new UserEntity()
            {
                user_id = dbUser.UserId,
                name = dbUser.Name,
                ip_address = dbUser.IpAddress,
                create_time = dbUser.CreateTime
            };
            return userEntity;
        }

        #region 操作记录

        /// <summary>
        /// 通过实体层数据转数据库对象
        /// </summary>
        /// <param name="entity">实体层数据</param>
        public static DBOperateLog Convert(OperateLogEntity entity)
        {
            if (entity == null) return null;
            // User and DbVersion are objects looked up by id in the log service's DBUsers and the
            // data service's Versions. FirstOrDefault gives null when nothing matches, for example
            // a log row whose user_id appears in no cached DBUser.
            var dbOperateLog = new DBOperateLog()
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
            return dbOperateLog;
        }

        /// <summary>
        /// 通过数据库对象初始化实体层对象
        /// </summary>
        /// <param name="dbOperateLog">数据层对象</param>
        public static OperateLogEntity Convert(DBOperateLog dbOperateLog)
        {
            // The reverse direction reads the ids from the resolved User and DbVersion. A log
            // whose lookups failed in Convert(OperateLogEntity) therefore comes back as null here,
            // not as an entity with empty foreign keys.
            if (dbOperateLog == null || dbOperateLog.User == null || dbOperateLog.DbVersion == null) return null;
            // operate_detail receives ChangeDataString exactly as held; nothing here builds or
            // parses that string.
            var entity = new OperateLogEntity()
            {
                operate_log_id = dbOperateLog.OperateLogId,
                data_id = dbOperateLog.DataId,
                data_name = dbOperateLog.DataName,
                operate_time = dbOperateLog.OperateTime,
                user_id = dbOperateLog.User.UserId,
                dbversion_id = dbOperateLog.DbVersion.DbVersionId,
                operate_detail = dbOperateLog.ChangeDataString,
                business_type = dbOperateLog.BussinessType,
                su_business_type = dbOperateLog.SubBussinessType
            };
            return entity;
        }
        #endregion

        #region shili 型号生成器
        #region 型号生成器
        /// <summary>
        /// 实体类到数据类型的转换
        /// </summary>
        /// <param name="entity">转换类型</param>
        /// <returns></returns>
        public static ModelNumberCondition Convert(ModelNumberMainGroupEntity entity)
        {
            if (entity == null) return null;
            // The same ModelNumberCondition shape is also produced from ModelNumberUIMainGroup
            // further down. Conditions from both tables look alike, and PrimeryKeyId holds
            // whichever table's key was read.
            return new ModelNumberCondition()
            {
                PrimeryKeyId = entity.model_number_main_group_id,
                StartIndex = entity.start_index,
                Length = entity.length,
                Value = entity.value,
                ParamId = entity.param_id
            };
        }
        /// <summary>
        /// 向实体类的转换
        /// </summary>
        /// <param name="dbObject">转换类型</param>
        /// <returns></returns>
        public static ModelNumberMainGroupEntity Convert(ModelNumberCondition dbObject)
        {
            if (dbObject == null) return null;
            // PrimeryKeyId is not written back, so the returned entity's
            // model_number_main_group_id keeps the value a new ModelNumberMainGroupEntity starts
            // with. A caller updating an existing row has to supply the key itself.
            return new ModelNumberMainGroupEntity()
            {
                start_index = dbObject.StartIndex,
                length = dbObject.Length,
                value = dbObject.Value,
                param_id = dbObject.ParamId
            };
        }

        /// <summary>
        /// 实体类到数据类型的转换
        /// </summary>
        /// <param name="entity">转换类型</param>
        /// <returns></returns>
        public static DbModelNumberDefaultGroupLink Convert(ModelNumberDefaultGroupLinkEntity entity)
        {
            if (entity == null) return null;
            // Carries the link's own key, the group and parameter ids it joins, the separate Cn
            // and En default values and Reserve, each copied unchanged.
            return new DbModelNumberDefaultGroupLink()
            {
                ModelNumberDefaultGroupLinkId = entity.model_number_default_group_link_id,
                ModelNumberGroupId = entity.model_number_group_id,
                ParamId = entity.param_id,
                DefaultValueCn = entity.default_cn,
                DefaultValueEn = entity.default_en,
                Reserve = entity.reserve
            };
        }
        /// <summary>
        /// 向实体类的转换
        /// </summary>
        /// <param name="dbObject">转换类型</param>
        /// <returns></returns>
        public static ModelNumberDefaultGroupLinkEntity Convert(DbModelNumberDefaultGroupLink dbObject)
        {
            if (dbObject == null) return null;
            // ModelNumberDefaultGroupLinkId is not written back, so the returned entity identifies
            // the link only through model_number_group_id and param_id.
            return new ModelNumberDefaultGroupLinkEntity()
            {
                model_number_group_id = dbObject.ModelNumberGroupId,
                param_id = dbObject.ParamId,
                default_cn = dbObject.DefaultValueCn,
                default_en = dbObject.DefaultValueEn,
                reserve = dbObject.Reserve
            };
        }

        /// <summary>
        /// 实体类到数据类型的转换
        /// </summary>
        /// <param name="entity">转换类型</param>
        /// <returns></returns>
        public static DbModelNumberVisibleGroupLink Convert(ModelNumberVisibleGroupLinkEntity entity)
        {
            if (entity == null) return null;
            // The entity's default_group_id feeds ModelNumberGroupId; no separate link key is
            // carried in either direction.
            return new DbModelNumberVisibleGroupLink()
            {
                ModelNumberGroupId = entity.default_group_id,
                ParamId = entity.param_id,
                IsVisible = entity.is_visible
            };
        }
        /// <summary>
        /// 向实体类的转换
        /// </summary>
        /// <param name="dbObject">转换类型</param>
        /// <returns></returns>
        public static ModelNumberVisibleGroupLinkEntity Convert(DbModelNumberVisibleGroupLink dbObject)
        {
            if (dbObject == null) return null;
            // Mirrors the mapping above field for field, so group, parameter and visibility flag
            // round-trip exactly.
            return new ModelNumberVisibleGroupLinkEntity()
            {
                default_group_id = dbObject.ModelNumberGroupId,
                param_id = dbObject.ParamId,
                is_visible = dbObject.IsVisible
            };
        }

        /// <summary>
        /// 实体类到数据类型的转换
        /// </summary>
        /// <param name="entity">转换类型</param>
        /// <returns></returns>
        public static DbModelNumberRangeGroupLink Convert(ModelNumberRangeGroupLinkEntity entity)
        {
            if (entity == null) return null;
            // Every column except modifytime is carried across; Index keeps the entity's
            // capitalised property name.
            return new DbModelNumberRangeGroupLink()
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
        /// 向实体类的转换
        /// </summary>
        /// <param name="dbObject">转换类型</param>
        /// <returns></returns>
        public static ModelNumberRangeGroupLinkEntity Convert(DbModelNumberRangeGroupLink dbObject)
        {
            if (dbObject == null) return null;
            // modifytime is set to the current local time on each call rather than copied, so
            // writing a link back always stamps it with the moment of conversion.
            return new ModelNumberRangeGroupLinkEntity()
            {
                param_id = dbObject.ParamId,
                language_type = dbObject.LanguageType,
                default_group_id = dbObject.ModelNumberGroupId,
                model_number_range_group_link_id = dbObject.ModelNumberRangeGroupLinkId,
                prefix = dbObject.Prefix,
                range_value = dbObject.RangeValue,
                modifytime = DateTime.Now,
                Index = dbObject.Index
            };
        }

        #endregion
        #region 缺省值区间
        /// <summary>
        /// 实体类到数据类型的转换
        /// </summary>
        /// <param name="entity">转换类型</param>
        /// <returns></returns>
        public static DbDefaultRangeValue ConvertToDbDefaultRangeValue(ModelNumberRangeGroupLinkEntity entity)
        {
            // Reads the same ModelNumberRangeGroupLinkEntity as the Convert above but yields a
            // DbDefaultRangeValue, so it needs its own name to avoid an overload clash. It has no
            // null check, so a null entity throws NullReferenceException. The link key becomes
            // DefaultRangeValuId, prefix becomes RangePrefix, and modifytime is kept. Index,
            // DifVersion and SourceType are left unassigned, unlike in
            // Convert(DefaultRangeValueEntity).
            return new DbDefaultRangeValue
            {
                DefaultRangeValuId = entity.model_number_range_group_link_id,
                ParamId = entity.param_id,
                LanguageType = entity.language_type,
                RangeValue = entity.range_value,
                RangePrefix = entity.prefix,
                ModifyTime = entity.modifytime
            };
        }
        #endregion
        #region 型号描述表
        /// <summary>
        /// 向实体类的转换
        /// </summary>
        /// <param name="dbObject">转换类型</param>
        /// <returns></returns>
        public static ModelNumberDescriptionEntity Convert(DbModelNumberDescription dbObject)
        {
            if (dbObject == null) return null;
            // All six fields, including the ModelNumberItemId key, are copied, so this pair
            // round-trips a description row without loss.
            return new ModelNumberDescriptionEntity()
            {
                modelnumberitem_id = dbObject.ModelNumberItemId,
                subtype_namecn = dbObject.SubTypeNameCn,
                subtype_nameen = dbObject.SubTypeNameEn,
                series_name = dbObject.SeriesName,
                model_description = dbObject.ModelDescription,
                model_number = dbObject.ModelNumber
            };
        }
        /// <summary>
        /// 实体类到数据类型的转换
        /// </summary>
        /// <param name="entity">转换类型</param>
        /// <returns></returns>
        public static DbModelNumberDescription Convert(ModelNumberDescriptionEntity entity)
        {
            if (entity == null) return null;
            // Exact inverse of the method above over the same six fields.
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
        #endregion
        #region ui 记录型号生成器与ui的联动关系
        /// <summary>
        /// 实体类到数据类型的转换
        /// </summary>
        /// <param name="entity">转换类型</param>
        /// <returns></returns>
        public static UiModelNumberPropertyGroupLink Convert(ModelNumberUILink entity)
        {
            if (entity == null) return null;
            // Fields are renamed on the way in: relatedUI_id becomes AffectedId and
            // related_property_type becomes PropertyType, while model_number_group_id,
            // property_value and link_type pass unchanged.
            return new UiModelNumberPropertyGroupLink()
            {
                ModelNumberGroupId = entity.model_number_group_id,
                AffectedId = entity.relatedUI_id,
                PropertyType = entity.related_property_type,
                PropertyValue = entity.property_value,
                LinkType = entity.link_type,
            };
        }
        /// <summary>
        /// 向实体类的转换
        /// </summary>
        /// <param name="dbObject">转换类型</param>
        /// <returns></returns>
        public static ModelNumberUILink Convert(UiModelNumberPropertyGroupLink dbObject)
        {
            if (dbObject == null) return null;
            // Applies the same renames in reverse; neither side of this mapping sets a separate
            // key.
            return new ModelNumberUILink()
            {
                model_number_group_id = dbObject.ModelNumberGroupId,
                relatedUI_id = dbObject.AffectedId,
                related_property_type = dbObject.PropertyType,
                property_value = dbObject.PropertyValue,
                link_type = dbObject.LinkType,
            };
        }
        #endregion 
        #region ui 记录型号生成器信息
        /// <summary>
        /// 实体类到数据类型的转换
        /// </summary>
        /// <param name="entity">转换类型</param>
        /// <returns></returns>
        public static ModelNumberCondition Convert(ModelNumberUIMainGroup entity)
        {
            if (entity == null) return null;
            // Fills the same ModelNumberCondition shape as Convert(ModelNumberMainGroupEntity),
            // with this table's id as PrimeryKeyId and releted_id, spelled as it stands, in
            // ParamId.
            return new ModelNumberCondition()
            {
                PrimeryKeyId = entity.id,
                StartIndex = entity.start_index,
                Length = entity.length,
                Value = entity.value,
                ParamId = entity.releted_id
            };
        }
        /// <summary>
        /// 向实体类的转换
        /// </summary>
        /// <param name="dbObject">转换类型</param>
        /// <returns></returns>
        public static ModelNumberUIMainGroup Convert(ModelNumberCondition dbObject, int type)
        {
            if (dbObject == null) return null;
            // The extra int parameter is what lets the compiler tell this overload from
            // Convert(ModelNumberCondition), which returns a ModelNumberMainGroupEntity for the
            // same argument type. As in that method, the key id is not written.
            return new ModelNumberUIMainGroup()
            {
                start_index = dbObject.StartIndex,
                length = dbObject.Length,
                value = dbObject.Value,
                releted_id = dbObject.ParamId
            };
        }
        #endregion 
        #endregion

        #region UI
        #region 设置
        /// <summary>
        /// 实体类到数据类型的转换
        /// </summary>
        /// <param name="entity">转换类型</param>
        /// <returns></returns>
        public static DbAppearanceModel Convert(UiAppearanceModelEntity entity)
        {
            // Null in, null out, like the other UI conversions.
            if (entity == null)
            {
                return null;
            }
            // Copies OnlyId, Id, ProductId, Index, Visible and the Cn and En names and
            // descriptions as they are.
            DbAppearanceModel dbAppearanceMode = new DbAppearanceModel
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
            return dbAppearanceMode;

        }
        /// <summary>
        /// 向实体类的转换
        /// </summary>
        /// <param name="dbData">转换类型</param>
        /// <returns></returns>
        public static UiAppearanceModelEntity Convert(DbAppearanceModel dbData)
        {
            if (dbData == null)
            {
                return null;
            }
            // OnlyId is not assigned here, so the returned entity keeps its own starting value for
            // it while Id and the other fields come from dbData.
            UiAppearanceModelEntity entity = new UiAppearanceModelEntity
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
            return entity;
        }

        #endregion
        #region 目录
        /// <summary>
        /// 实体类到数据类型的转换
        /// </summary>
        /// <param name="entity">转换类型</param>
        /// <returns></returns>
        public static DbUiCategory Convert(UiCategoryEntity entity)
        {
            if (entity == null)
            {
                return null;
            }
            // ModifyTime is taken from the stored modifytime, while the reverse conversion below
            // replaces it with the current time.
            DbUiCategory dbUiCategory = new DbUiCategory
            {
                Id = entity.Id,
                NameCn = entity.NameCn,
                NameEn = entity.NameEn,
                DescriptionCn = entity.DescriptionCn,
                DescriptionEn = entity.DescriptionEn,
                Visible = entity.Visible,
                ModifyTime = entity.modifytime
            };
            return dbUiCategory;
        }

        /// <summary>
        /// 向实体类的转换
        /// </summary>
        /// <param name="dbData">转换类型</param>
        /// <returns></returns>
        public static UiCategoryEntity Convert(DbUiCategory dbData)
        {
            if (dbData == null)
            {
                return null;
            }
            // modifytime is set to DateTime.Now, and dbData.ModifyTime is ignored. For example, a
            // category loaded with an older stamp and converted back for saving carries the
            // conversion time.
            UiCategoryEntity entity = new UiCategoryEntity
            {
                Id = dbData.Id,
                NameCn = dbData.NameCn,
                NameEn = dbData.NameEn,
                DescriptionCn = dbData.DescriptionCn,
                DescriptionEn = dbData.DescriptionEn,
                Visible = dbData.Visible,
                modifytime = DateTime.Now
            };
            return entity;
        }
        #endregion
        #region 页面
        /// <summary>
        /// 实体类到数据类型的转换
        /// </summary>
        /// <param name="entity">转换类型</param>
        /// <returns></returns>
        public static DbUiPage Convert(UiPageEntity entity)
        {
            if (entity == null)
            {
                return null;
            }
            // The int column Type is cast to PageDisplayType. C# enum casts do not check range, so
            // a stored number with no matching enum member still converts and keeps that raw
            // value.
            DbUiPage dbUiPage = new DbUiPage
            {
                Id = entity.Id,
                NameCn = entity.NameCn,
                NameEn = entity.NameEn,
                DescriptionCn = entity.DescriptionCn,
                DescriptionEn = entity.DescriptionEn,
                Visible = entity.Visible,
                DisplayType = (PageDisplayType)entity.Type,
                ModifyTime = entity.modifytime
            };
            return dbUiPage;
        }

        /// <summary>
        /// 向实体类的转换
        /// </summary>
        /// <param name="dbData">转换类型</param>
        /// <returns></returns>
        public static UiPageEntity Convert(DbUiPage dbData)
        {
            if (dbData == null)
            {
                return null;
            }
            // Casting DisplayType back to int restores the stored number, so even undefined values
            // survive the round trip. modifytime is restamped with DateTime.Now.
            UiPageEntity entity = new UiPageEntity
            {
                Id = dbData.Id,
                NameCn = dbData.NameCn,
                NameEn = dbData.NameEn,
                DescriptionCn = dbData.DescriptionCn,
                DescriptionEn = dbData.DescriptionEn,
                Visible = dbData.Visible,
                Type = (int)dbData.DisplayType,
                modifytime = DateTime.Now
            };
            return entity;
        }

        #endregion
        #region 菜单组
        /// <summary>
        /// 实体类到数据类型的转换
        /// </summary>
        /// <param name="entity">转换类型</param>
        /// <returns></returns>
        public static DbUiGroup Convert(UiGroupEntity entity)
        {
            if (entity == null)
            {
                return null;
            }
            // The int GroupType column is cast into the GroupType enum held in Type, with no range
            // check. PermissionType is copied without conversion.
            DbUiGroup dbUiGroup = new DbUiGroup
            {
                Id = entity.Id,
                NameCn = entity.NameCn,
                NameEn = entity.NameEn,
                DescriptionCn = entity.DescriptionCn,
                DescriptionEn = entity.DescriptionEn,
                Visible = entity.Visible,
                Type = (GroupType)entity.GroupType,
                PermissionType = entity.PermissionType,
                ModifyTime = entity.modifytime
            };
            return dbUiGroup;
        }

        /// <summary>
        /// 向实体类的转换
        /// </summary>
        /// <param name="dbData">转换类型</param>
        /// <returns></returns>
        public static UiGroupEntity Convert(DbUiGroup dbData)
        {
            if (dbData == null)
            {
                return null;
            }
            // (int)dbData.Type goes back into GroupType. As with pages and categories, modifytime
            // is the conversion time, not dbData.ModifyTime.
            UiGroupEntity entity = new UiGroupEntity
            {
                Id = dbData.Id,
                NameCn = dbData.NameCn,
                NameEn = dbData.NameEn,
                DescriptionCn = dbData.DescriptionCn,
                DescriptionEn = dbData.DescriptionEn,
                GroupType = (int)dbData.Type,
                Visible = dbData.Visible,
                PermissionType = dbData.PermissionType,
                modifytime = DateTime.Now
            };
            return entity;
        }
        #endregion
        #endregion
        #region Block
        /// <summary>
        /// 实体类到数据类型的转换
        /// </summary>
        /// <param name="entity">转换类型</param>
        /// <returns></returns>
        public static DBBlock Convert(BlockEntity entity)
        {
            // There is no null check, so a null entity throws NullReferenceException on the first
            // field read. DefaultDataCountCps falls back to default_count when defalut_count_cps
            // (spelled as it stands) is null. For example, default_count 8 with defalut_count_cps
            // null gives 8 for both DefaultDataCount and DefaultDataCountCps.
            var block = new DBBlock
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
            return block;
        }

        /// <summary>
        /// 向实体类的转换
        /// </summary>
        /// <param name="dbBlock">转换类型参数</param>
        /// <param name="blockentity">block实体</param>
        /// <returns></returns>
        public static BlockEntity Convert(DBBlock dbBlock, BlockEntity blockentity = null)
        {
            // An existing BlockEntity passed in has its fields overwritten in place and is
            // returned as the same instance; with none passed, a new one is created. A caller can
            // thus update an entity it already holds instead of getting a second object for the
            // same block.
            var entity = blockentity;
            entity = entity ?? new BlockEntity();
            // Trim needs non-null aliases: AliasCn or AliasEn being null throws
            // NullReferenceException here. Surrounding spaces are dropped, so " Base " is stored
            // as "Base".
            entity.alias_cn = dbBlock.AliasCn.Trim();
            entity.alias_en = dbBlock.AliasEn.Trim();
            entity.block_id = dbBlock.BlockId;
            entity.delete_flag = dbBlock.DeleteFlag;
            entity.x_length = dbBlock.XLength;
            entity.y_length = dbBlock.YLength;
            entity.id = dbBlock.Id;
            entity.size = dbBlock.Size;
            entity.block_type = dbBlock.BlockType;
            entity.default_count = dbBlock.DefaultDataCount;
            entity.visible = dbBlock.Visible;
            // Writes DefaultDataCountCps, which may hold the fallback value. A block read with a
            // null defalut_count_cps and written back therefore stores the default_count value
            // there instead of null.
            entity.defalut_count_cps = dbBlock.DefaultDataCountCps;
            entity.block_ver = dbBlock.BlockVer;
            entity.isassist = dbBlock.IsAssist;
            return entity;
        }
        #endregion
        #region Note
        /// <summary>
        /// 通过实体层NoteBlock对象构建数据层Note
        /// </summary>
        /// <param name="entity"></param>
        public static DBNote Convert(NoteBlockEntity entity)
        {
            // Block, param, product and file note entities all become the same DBNote. The owning
            // id is not kept on DBNote, so each reverse method takes it as an argument.
            var note = new DBNote()
            {
                NoteId = entity.note_id,
                Time = entity.time,
                Name = entity.name,
                DetailContent = entity.detail_content
            };
            return note;
        }
        /// <summary>
        /// 通过数据层Note对象构建实体层NoteBlock
        /// </summary>
        /// <param name="dbNote"></param>
        public static NoteBlockEntity ConvertToNoteBlock(DBNote dbNote, int blockId)
        {
            // Named ConvertToNoteBlock rather than Convert because DBNote is also the input of the
            // param and product variants; blockId becomes block_id.
            var noteentity = new NoteBlockEntity
            {
                block_id = blockId,
                note_id = dbNote.NoteId,
                time = dbNote.Time,
                name = dbNote.Name,
                detail_content = dbNote.DetailContent
            };
            return noteentity;
        }

        /// <summary>
        /// 通过实体层NoteParam对象构建数据层Note
        /// </summary>
        /// <param name="entity"></param>
        public static DBNote Convert(NoteParamEntity entity)
        {
            // Same four fields as the block note mapping; param_id is not carried into DBNote.
            var note = new DBNote()
            {
                NoteId = entity.note_id,
                Time = entity.time,
                Name = entity.name,
                DetailContent = entity.detail_content
            };
            return note;
        }
        /// <summary>
        /// 通过数据层Note对象构建实体层NoteParam
        /// </summary>
        /// <param name="dbNote"></param>
        public static NoteParamEntity ConvertToNoteParam(DBNote dbNote, int paramId)
        {
            // paramId sets param_id, and the other four fields match the block variant exactly.
            var noteentity = new NoteParamEntity
            {
                param_id = paramId,
                note_id = dbNote.NoteId,
                time = dbNote.Time,
                name = dbNote.Name,
                detail_content = dbNote.DetailContent
            };
            return noteentity;
        }

        /// <summary>
        /// 通过实体层NoteProduct对象构建数据层Note
        /// </summary>
        /// <param name="entity"></param>
        public static DBNote Convert(NoteProductEntity entity)
        {
            // Product notes map the same four fields; product_id stays behind on the entity.
            var note = new DBNote()
            {
                NoteId = entity.note_id,
                Time = entity.time,
                Name = entity.name,
                DetailContent = entity.detail_content
            };
            return note;
        }

        /// <summary>
        /// 通过数据层Note对象构建实体层NoteProduct
        /// </summary>
        /// <param name="dbNoteProduct"></param>
        public static NoteProductEntity ConvertToNoteProduct(DBNote dbNoteProduct, int productId)
        {
            // productId sets product_id. Despite its parameter name, dbNoteProduct is an ordinary
            // DBNote.
            var noteentity = new NoteProductEntity
            {
                product_id = productId,
                note_id = dbNoteProduct.NoteId,
                time = dbNoteProduct.Time,
                name = dbNoteProduct.Name,
                detail_content = dbNoteProduct.DetailContent
            };
            return noteentity;
        }

        /// <summary>
        /// 通过实体层NoteFile对象构建数据层Note
        /// </summary>
        /// <param name="entity"></param>
        public static DBNote Convert(NoteFileEntity entity)
        {
            // Called by Convert(FileEntity) for each note row whose file_id matches the file being
            // converted.
            var note = new DBNote()
            {
                NoteId = entity.note_id,
                Time = entity.time,
                Name = entity.name,
                DetailContent = entity.detail_content
            };
            return note;
        }
        #endregion
        #region Param
        /// <summary>
        /// 通过实体层Param对象构建数据层Param
        /// </summary>
        /// <param name="entity"></param>
        public static DBParam Convert(ParamEntity entity)
        {
            // ParamName falls back to the trimmed alias_en when param_name is null or empty:
            // param_name "" with alias_en " Speed " gives "Speed". A param_name of only spaces is
            // not empty, so it is trimmed to "". alias_en and alias_cn must be non-null, or Trim
            // throws.
            var param = new DBParam()
            {
                ParamName = String.IsNullOrEmpty(entity.param_name) ? entity.alias_en.Trim() : entity.param_name.Trim(),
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
                BusinessDescription = entity.business_description,
                ModifyTime = entity.modifytime
            };
            return param;
        }

        /// <summary>
        /// 通过数据层对象初始化实体层Param对象
        /// </summary>
        /// <param name="dbParam">转换类型参数</param>
        /// <param name="paramentity">param实体</param>
        /// <returns></returns>
        public static ParamEntity Convert(DBParam dbParam, ParamEntity paramentity = null)
        {
            // As with blocks, an existing ParamEntity may be passed in to be overwritten in place
            // and returned; otherwise a new one is made.
            var entity = paramentity;
            entity = entity ?? new ParamEntity();
            // ParamName, AliasEn and AliasCn are trimmed and so must be non-null. Unlike the
            // forward path, an empty ParamName gets no fallback here.
            entity.param_name = dbParam.ParamName.Trim();
            entity.alias_en = dbParam.AliasEn.Trim();
            entity.alias_cn = dbParam.AliasCn.Trim();
            entity.default_value_en = dbParam.DefaultValueEn;
            entity.delete_flag = dbParam.DeleteFlag;
            entity.description = dbParam.Description;
            entity.id = dbParam.Id;
            entity.len = dbParam.Len;
            entity.param_id = dbParam.ParamId;
            entity.param_unit = dbParam.ParamUnit;
            entity.data_unit_type = dbParam.DataUnitType;
            entity.bit_flag = dbParam.BitFlag;
            entity.visible = dbParam.Visible;
            entity.paramType = dbParam.ParamType;
            entity.identity_flag = dbParam.IdentityFlag;
            entity.duplication_flag = dbParam.DuplicationFlag;
            // A null DefaultValueCn is stored as "", so this method never writes null to
            // default_value_cn, while DefaultValueEn is copied as is and may stay null.
            entity.default_value_cn = dbParam.DefaultValueCn==null ? "" : dbParam.DefaultValueCn;
            entity.param_unit_cn = dbParam.ParamUnitCn;
            entity.description_en = dbParam.DescriptionEn;
            entity.canbenull = dbParam.CanBeNull;
            entity.business_description = dbParam.BusinessDescription;
            // modifytime takes the conversion time, so DBParam.ModifyTime, which the forward path
            // fills, is not written back.
            entity.modifytime = DateTime.Now;
            return entity;
        }

        #endregion

        #region File
        /// <summary>
        /// Copies the same ten fields as Convert(FileEntity) but skips the note and index lookups,
        /// so it does no extra reads against Entities. Being internal, it is visible only within
        /// this assembly.
        /// </summary>
        internal static DBFile CpsConvert(FileEntity entity)
        {
            return new DBFile
            {
                FileId = entity.file_id,
                Id = entity.id,
                Name = entity.name,
                Description = entity.description,
                CpsNoReadFlag = entity.cps_no_read_flag,
                ApNoReadFlag = entity.ap_no_read_flag,
                FileType = entity.file_type,
                ExportFileType = entity.fileexport_type,
                Visible = entity.visible,
                IsAttachment = entity.IsAttachMent
            };
        }
        /// <summary>
        /// 通过实体层File对象构建数据层File
        /// </summary>
        /// <param name="entity"></param>
        public static DBFile Convert(FileEntity entity)
        {
            // Builds the same flat DBFile as CpsConvert, then adds from Entities the file's notes
            // and the index values from its first folder link and product link rows.
            var file = new DBFile()
            {
                FileId = entity.file_id,
                Id = entity.id,
                Name = entity.name,
                Description = entity.description,
                CpsNoReadFlag = entity.cps_no_read_flag,
                ApNoReadFlag = entity.ap_no_read_flag,
                FileType = entity.file_type,
                ExportFileType = entity.fileexport_type,
                Visible = entity.visible,
                IsAttachment = entity.IsAttachMent
            };

            // ToList collects the matching note rows into a list before the loop runs over them.
            var noteEntities = Entities.NoteFileEntities.Where(x => x.file_id == entity.file_id).ToList();
            if (noteEntities.Any())
            {
                foreach (var noteEntity in noteEntities)
                {
                    // Each note row becomes a DBNote through Convert(NoteFileEntity) and is
                    // appended to file.Notes in the order the query returned it.
                    file.Notes.Add(Convert(noteEntity));
                }
            }
            // Only one folder link is used. FirstOrDefault without an OrderBy picks the first row
            // returned when several match, and with no match FolderIndex keeps DBFile's starting
            // value.
            var fileFolderLinkEntity = Entities.FileFolderLinkEntities.FirstOrDefault(x => x.file_id == entity.file_id);
            if (fileFolderLinkEntity != null)
                file.FolderIndex = fileFolderLinkEntity.index;

            // The same rule applies to products: the first matching link row supplies
            // ProductIndex, and a file linked to no product leaves it unchanged.
            var productfilelinkentity = Entities.ProductFileLinkEntities.FirstOrDefault(x => x.file_id == entity.file_id);
            if (productfilelinkentity != null)
                file.ProductIndex = productfilelinkentity.index;
            return file;
        }
        /// <summary>
        /// 通过数据层对象File构建实体层File
        /// </summary>
        /// <param name="dbFile"></param>
        public static FileEntity Convert(DBFile dbFile)
        {
            // Writes only the file's own columns; the notes and indexes gathered above come from
            // other tables and are not written here. Name is trimmed and so must be non-null.
            return new FileEntity()
            {
                file_id = dbFile.FileId,
                id = dbFile.Id,
                name = dbFile.Name.Trim(),
                description = dbFile.Description,
                cps_no_read_flag = dbFile.CpsNoReadFlag,
                ap_no_read_flag = dbFile.ApNoReadFlag,
                file_type = dbFile.FileType,
                fileexport_type = dbFile.ExportFileType,
                visible = dbFile.Visible,
                IsAttachMent = dbFile.IsAttachment
            };
        }
        #endregion

        #region Product
        /// <summary>
        /// 通过实体层Product对象构建数据层Product
        /// </summary>
        /// <param name="entity"></param>
        public static DBProduct Convert(ProductEntity entity)
        {
            // nameEn and nameCn are trimmed on the way in and must be non-null; type becomes
            // ProductType.
            var product = new DBProduct()
            {
                ProductId = entity.product_id,
                Id = entity.id,
                NameEn = entity.nameEn.Trim(),
                NameCn = entity.nameCn.Trim(),
                ProductType = entity.type,
                Description = entity.description
            };
            return product;
        }
        /// <summary>
        /// 通过数据层对象Product构建实体层Product
        /// </summary>
        /// <param name="dbProduct"></param>
        public static ProductEntity Convert(DBProduct dbProduct)
        {
            // Names go back untrimmed, so any spaces in DBProduct.NameEn or NameCn reach the
            // entity unchanged.
            var product = new ProductEntity()
            {
                product_id = dbProduct.ProductId,
                id = dbProduct.Id,
                nameEn = dbProduct.NameEn,
                nameCn = dbProduct.NameCn,
                type = dbProduct.ProductType,
                description = dbProduct.Description
            };
            return product;
        }
        #endregion
        #region FileFolder
        /// <summary>
        /// 通过实体层FileFolder对象构建数据层Folder
        /// </summary>
        /// <param name="entity"></param>
        public static DBFolder Convert(FileFolderEntity entity)
        {
            // File, product and block folder conversions all target DBFolder, with each table's
            // own key in FolderId; SubFolder, Name and Index pass through.
            var folder = new DBFolder()
            {
                FolderId = entity.file_folder_id,
                SubFolder = entity.sub_folder,
                Name = entity.name,
                Index = entity.index
            };
            return folder;
        }

        /// <summary>
        /// 通过数据层对象Folder构建实体层FileFolder
        /// </summary>
        /// <param name="dbFileFolder"></param>
        public static FileFolderEntity ConvertToFileFolderEntity(DBFolder dbFileFolder)
        {
            // Named ConvertToFileFolderEntity because DBFolder is also the input of the product
            // and block variants. Name is trimmed and must be non-null.
            var fileFolder = new FileFolderEntity()
            {
                file_folder_id = dbFileFolder.FolderId,
                sub_folder = dbFileFolder.SubFolder,
                name = dbFileFolder.Name.Trim(),
                index = dbFileFolder.Index
            };
            return fileFolder;
        }
        #endregion
        #region ProductFolder
        /// <summary>
        /// 通过实体层ProductFolder对象构建数据层Folder
        /// </summary>
        /// <param name="entity"></param>
        public static DBFolder Convert(ProductFolderEntity entity)
        {
            // Same shape as the file folder mapping, keyed by product_folder_id.
            var folder = new DBFolder()
            {
                FolderId = entity.product_folder_id,
                SubFolder = entity.sub_folder,
                Name = entity.name,
                Index = entity.index
            };
            return folder;
        }

        /// <summary>
        /// 通过数据层对象Folder构建实体层ProductFolder
        /// </summary>
        /// <param name="dbProductFolder"></param>
        public static ProductFolderEntity ConvertToProductFolderEntity(DBFolder dbProductFolder)
        {
            // FolderId becomes product_folder_id. Nothing in DBFolder records which folder table
            // it came from, so choosing the matching ConvertTo method is up to the caller.
            var productFolder = new ProductFolderEntity()
            {
                product_folder_id = dbProductFolder.FolderId,
                sub_folder = dbProductFolder.SubFolder,
                name = dbProductFolder.Name.Trim(),
                index = dbProductFolder.Index
            };
            return productFolder;
        }
        #endregion
        #region BlockFolder
        /// <summary>
        /// 通过实体层BlockFolder对象构建数据层Folder
        /// </summary>
        /// <param name="entity"></param>
        public static DBFolder Convert(BlockFolderEntity entity)
        {
            // Same shape again, keyed by block_folder_id.
            var folder = new DBFolder()
            {
                FolderId = entity.block_folder_id,
                SubFolder = entity.sub_folder,
                Name = entity.name,
                Index = entity.index
            };
            return folder;
        }

        /// <summary>
        /// 通过数据层对象Folder构建实体层BlockFolder
        /// </summary>
        /// <param name="dbBlockFolder"></param>
        public static BlockFolderEntity ConvertToBlockFolderEntity(DBFolder dbBlockFolder)
        {
            // Name is trimmed here as in the other two reverse folder mappings, so it must be
            // non-null.
            var blockFolder = new BlockFolderEntity()
            {
                block_folder_id = dbBlockFolder.FolderId,
                sub_folder = dbBlockFolder.SubFolder,
                name = dbBlockFolder.Name.Trim(),
                index = dbBlockFolder.Index
            };
            return blockFolder;
        }
        #endregion

        #region defaultRange
        /// <summary>
        /// 实体类到数据类型的转换
        /// </summary>
        /// <param name="entity">转换类型</param>
        /// <returns></returns>
        public static DbDefaultRangeValue Convert(DefaultRangeValueEntity entity)
        {
            // SourceType is fixed at 0 for every value read from this entity, whereas
            // ConvertToDbDefaultRangeValue leaves it unassigned. DifVersion comes from
            // different_version. There is no null check.
            return new DbDefaultRangeValue()
            {
                DefaultRangeValuId = entity.default_range_value_id,
                ParamId = entity.param_id,
                LanguageType = entity.language_type,
                RangeValue = entity.range_value,
                RangePrefix = entity.prefix,
                DifVersion = entity.different_version,
                SourceType = 0,
                Index = entity.Index,
                ModifyTime = entity.modifytime
            };
        }
        /// <summary>
        /// 向实体类的转换
        /// </summary>
        /// <param name="dbDefaultRangeValue">转换类型</param>
        /// <returns></returns>
        public static DefaultRangeValueEntity Convert(DbDefaultRangeValue dbDefaultRangeValue)
        {
            // RangeValue is trimmed and must be non-null, so " 0-10 " is stored as "0-10".
            // SourceType is not written back, and modifytime is the conversion time.
            return new DefaultRangeValueEntity()
            {
                default_range_value_id = dbDefaultRangeValue.DefaultRangeValuId,
                param_id = dbDefaultRangeValue.ParamId,
                language_type = dbDefaultRangeValue.LanguageType,
                range_value = dbDefaultRangeValue.RangeValue.Trim(),
                prefix = dbDefaultRangeValue.RangePrefix,
                different_version = dbDefaultRangeValue.DifVersion,
                Index = dbDefaultRangeValue.Index,
                modifytime = DateTime.Now
            };
        }
        #endregion

        #region 联动
        /// <summary>
        /// 通过实体层LinkMain对象构建数据层LinkRelationMain
        /// </summary>
        /// <param name="entity"></param>
        public static DbLinkRelationMain Convert(LinkMainEntity entity)
        {
            // Uses assignment statements so that time can be copied conditionally below; link_id
            // goes into Id.
            var linkRelationMain = new DbLinkRelationMain();
            linkRelationMain.LinkMainId = entity.link_main_id;
            linkRelationMain.Id = entity.link_id;
            // SavedTime is set only when time has a value; a row with no time leaves SavedTime at
            // whatever a new DbLinkRelationMain starts with.
            if (entity.time.HasValue) linkRelationMain.SavedTime = entity.time.Value;
            linkRelationMain.LinkRelationType = entity.link_relation_type;
            linkRelationMain.InitiativeLogicType = entity.initiative_logic_type;
            linkRelationMain.PassivityLogicType = entity.passivity_logic_type;
            linkRelationMain.SavedPerson = entity.saved_person;
            linkRelationMain.LinkTitle = entity.link_title;
            // complex_description feeds ComplexDesCription, spelled as it stands.
            linkRelationMain.ComplexDesCription = entity.complex_description;
            return linkRelationMain;
        }
        /// <summary>
        /// 通过数据层对象LinkRelationMain构建实体层LinkMain
        /// </summary>
        /// <param name="dbLinkRelationMain"></param>
        public static LinkMainEntity Convert(DbLinkRelationMain dbLinkRelationMain)
        {
            // Writes the same nine fields back, pairing each renamed property with its column,
            // including link_id from Id.
            LinkMainEntity linkMain = new LinkMainEntity()
            {
                link_main_id = dbLinkRelationMain.LinkMainId,
                link_id = dbLinkRelationMain.Id,
                link_relation_type = dbLinkRelationMain.LinkRelationType,
                initiative_logic_type = dbLinkRelationMain.InitiativeLogicType,
                passivity_logic_type = dbLinkRelationMain.PassivityLogicType,
                time = dbLinkRelationMain.SavedTime,
                saved_person = dbLinkRelationMain.SavedPerson,
                link_title = dbLinkRelationMain.LinkTitle,
                complex_description = dbLinkRelationMain.ComplexDesCription
            };
            return linkMain;
        }

        /// <summary>
        /// Resolves param_id through the cached DbDataService.Params. A match is passed to the
        /// DBParam constructor, so the result holds a new DBParam object rather than the cached
        /// item itself.
        /// </summary>
        public static DbLinkInitiativeParam Convert(LinkInitiativeParamEntity entity)
        {
            if (entity == null) return null;
            DbLinkInitiativeParam linkInitiativeParam = new DbLinkInitiativeParam();
            linkInitiativeParam.LinkInitiativeParamId = entity.link_initiative_param_id;
            linkInitiativeParam.LinkMainId = entity.link_main_id;
            // For example, param_id 12 with no cached parameter whose ParamId is 12 leaves
            // InitiativeParam unassigned.
            var initiativeparam = DbDataService.Params.FirstOrDefault(x => x.ParamId == entity.param_id);
            if (initiativeparam != null)
                linkInitiativeParam.InitiativeParam = new DBParam(initiativeparam);
            linkInitiativeParam.ParamIndex = entity.param_index;
            linkInitiativeParam.ConditionsLogicType = entity.condition_logic_type;
            return linkInitiativeParam;
        }
        /// <summary>
        /// param_id is taken from InitiativeParam.ParamId only when a parameter is attached. A link
        /// whose parameter was not found therefore writes back the new entity's starting param_id,
        /// not the id originally read.
        /// </summary>
        public static LinkInitiativeParamEntity Convert(DbLinkInitiativeParam dbLinkInitiativeParam)
        {
            if (dbLinkInitiativeParam == null) return null;
            LinkInitiativeParamEntity linkInitiativeParam = new LinkInitiativeParamEntity();
            linkInitiativeParam.link_initiative_param_id = dbLinkInitiativeParam.LinkInitiativeParamId;
            linkInitiativeParam.link_main_id = dbLinkInitiativeParam.LinkMainId;
            if (dbLinkInitiativeParam.InitiativeParam != null) linkInitiativeParam.param_id = dbLinkInitiativeParam.InitiativeParam.ParamId;
            linkInitiativeParam.param_index = dbLinkInitiativeParam.ParamIndex;
            linkInitiativeParam.condition_logic_type = dbLinkInitiativeParam.ConditionsLogicType;
            return linkInitiativeParam;
        }

        /// <summary>
        /// condition_self_logic maps to ConditionSelfLogicType and link_initiative_param_id to
        /// InitiativeId, linking each condition to its initiative parameter row's key.
        /// </summary>
        public static DbLinkInitiativeCondition Convert(LinkInitiativeConditionEntity entity)
        {
            if (entity == null) return null;
            return new DbLinkInitiativeCondition()
            {
                LinkInitiativeConditionId = entity.link_condition_id,
                InitiativeId = entity.link_initiative_param_id,
                ConditionIndex = entity.condition_index,
                ConditionSelfLogicType = entity.condition_self_logic,
                LinkType = entity.link_type,
                Condition = entity.condition
            };
        }
        /// <summary>
        /// All six fields map back one to one, so conditions round-trip exactly.
        /// </summary>
        public static LinkInitiativeConditionEntity Convert(DbLinkInitiativeCondition dbLinkInitiativeCondition)
        {
            if (dbLinkInitiativeCondition == null) return null;
            return new LinkInitiativeConditionEntity()
            {
                link_condition_id = dbLinkInitiativeCondition.LinkInitiativeConditionId,
                link_initiative_param_id = dbLinkInitiativeCondition.InitiativeId,
                condition_index = dbLinkInitiativeCondition.ConditionIndex,
                condition_self_logic = dbLinkInitiativeCondition.ConditionSelfLogicType,
                link_type = dbLinkInitiativeCondition.LinkType,
                condition = dbLinkInitiativeCondition.Condition
            };
        }

        /// <summary>
        /// Same lookup as on the initiative side: param_id is resolved through DbDataService.Params
        /// into a new DBParam and left unassigned when nothing matches. condition_logic_type lands
        /// in LinkResultsLogicType here.
        /// </summary>
        public static DbLinkPassivityParam Convert(LinkPassivityParamEntity entity)
        {
            if (entity == null) return null;
            DbLinkPassivityParam linkPassivityParam = new DbLinkPassivityParam();
            linkPassivityParam.LinkPassivityParamId = entity.link_passivity_param_id;
            linkPassivityParam.LinkMainId = entity.link_main_id;
            var passivityparam = DbDataService.Params.FirstOrDefault(x => x.ParamId == entity.param_id);
            if (passivityparam != null)
                linkPassivityParam.PassivityParam = new DBParam(passivityparam);
            linkPassivityParam.ParamIndex = entity.param_index;
            linkPassivityParam.LinkResultsLogicType = entity.condition_logic_type;
            return linkPassivityParam;
        }
        /// <summary>
        /// param_id is written only when PassivityParam is present, and LinkResultsLogicType
        /// returns to condition_logic_type.
        /// </summary>
        public static LinkPassivityParamEntity Convert(DbLinkPassivityParam dbLinkPassivityParam)
        {
            if (dbLinkPassivityParam == null) return null;
            LinkPassivityParamEntity linkPassivityParam = new LinkPassivityParamEntity();
            linkPassivityParam.link_passivity_param_id = dbLinkPassivityParam.LinkPassivityParamId;
            linkPassivityParam.link_main_id = dbLinkPassivityParam.LinkMainId;
            if (dbLinkPassivityParam.PassivityParam != null) linkPassivityParam.param_id = dbLinkPassivityParam.PassivityParam.ParamId;
            linkPassivityParam.param_index = dbLinkPassivityParam.ParamIndex;
            linkPassivityParam.condition_logic_type = dbLinkPassivityParam.LinkResultsLogicType;
            return linkPassivityParam;
        }

        /// <summary>
        /// result maps to LinkResult and link_passivity_param_id to PassivityId, mirroring the
        /// condition mapping on the initiative side.
        /// </summary>
        public static DbLinkPassivityResult Convert(LinkPassivityResultEntity entity)
        {
            if (entity == null) return null;
            return new DbLinkPassivityResult()
            {
                LinkPassivityResultId = entity.link_result_id,
                PassivityId = entity.link_passivity_param_id,
                ResultIndex = entity.result_index,
                ResultSelfLogicType = entity.result_self_logic,
                LinkResultType = entity.link_result_type,
                LinkResult = entity.result
            };
        }
        /// <summary>
        /// One-to-one inverse of the result mapping above.
        /// </summary>
        public static LinkPassivityResultEntity Convert(DbLinkPassivityResult dbLinkPassivityResult)
        {
            if (dbLinkPassivityResult == null) return null;
            return new LinkPassivityResultEntity()
            {
                link_result_id = dbLinkPassivityResult.LinkPassivityResultId,
                link_passivity_param_id = dbLinkPassivityResult.PassivityId,
                result_index = dbLinkPassivityResult.ResultIndex,
                result_self_logic = dbLinkPassivityResult.ResultSelfLogicType,
                link_result_type = dbLinkPassivityResult.LinkResultType,
                result = dbLinkPassivityResult.LinkResult
            };
        }

        /// <summary>
        /// time is copied only when present, and cps_version is handed to a fresh CpsVersionData,
        /// so a DbLinkRecord built here always has a non-null CpsVersionData.
        /// </summary>
        public static DbLinkRecord Convert(LinkRecordEntity entity)
        {
            if (entity == null) return null;
            var dbLinkRecord = new DbLinkRecord();
            dbLinkRecord.LinkRecordId = entity.link_record_id;
            dbLinkRecord.LinkMainId = entity.link_main_id;
            dbLinkRecord.UsedTo = entity.use_to;
            if (entity.time.HasValue) dbLinkRecord.Time = entity.time.Value;
            dbLinkRecord.Description = entity.description;
            dbLinkRecord.EditPerson = entity.edit_person;
            dbLinkRecord.RespondPerson = entity.respond_person;
            // The CpsVersionData must exist before SetCpsVersionData is called on it. The
            // cps_version string itself is not assigned to any DbLinkRecord field.
            dbLinkRecord.CpsVersionData = new CpsVersionData();
            dbLinkRecord.CpsVersionData.SetCpsVersionData(entity.cps_version);
            return dbLinkRecord;
        }
        /// <summary>
        /// No null check is made, and CpsVersionData must be non-null, which holds for any record
        /// built by the method above; GetStoreString produces the cps_version column value.
        /// </summary>
        public static LinkRecordEntity Convert(DbLinkRecord dbLinkRecord)
        {
            return new LinkRecordEntity()
            {
                link_record_id = dbLinkRecord.LinkRecordId,
                link_main_id = dbLinkRecord.LinkMainId,
                use_to = dbLinkRecord.UsedTo,
                time = dbLinkRecord.Time,
                description = dbLinkRecord.Description,
                edit_person = dbLinkRecord.EditPerson,
                respond_person = dbLinkRecord.RespondPerson,
                cps_version = dbLinkRecord.CpsVersionData.GetStoreString()
            };
        }

        /// <summary>
        /// The four fields map directly, with model_number_logic_type becoming
        /// ModelNumberLogicType.
        /// </summary>
        public static DbLinkModelNumber Convert(LinkModelNumberEntity entity)
        {
            if (entity == null) return null;
            return new DbLinkModelNumber()
            {
                LinkModelNumberId = entity.link_modelnumber_id,
                LinkMainId = entity.link_main_id,
                ModelNumber = entity.model_number,
                ModelNumberLogicType = entity.model_number_logic_type,
            };
        }
        /// <summary>
        /// Unlike the forward method, this one has no null check, so a null argument throws
        /// NullReferenceException.
        /// </summary>
        public static LinkModelNumberEntity Convert(DbLinkModelNumber dbLinkRecord)
        {
            return new LinkModelNumberEntity()
            {
                link_modelnumber_id = dbLinkRecord.LinkModelNumberId,
                link_main_id = dbLinkRecord.LinkMainId,
                model_number = dbLinkRecord.ModelNumber,
                model_number_logic_type = dbLinkRecord.ModelNumberLogicType
            };
        }

        #endregion
        #region 版本
        /// <summary>
        /// 通过实体层DBVersion对象构建数据层DbVersion
        /// </summary>
        /// <param name="entity"></param>
        public static DbVersion Convert(DBVersionEntity entity)
        {
            if (entity == null) return null;
            // Full field copy including is_current; both directions return null for null input.
            return new DbVersion()
            {
                DbVersionId = entity.dbversion_id,
                Id = entity.id,
                Type = entity.type,
                DbStructureVersion = entity.db_structure_version,
                RcdbVersion = entity.rcdb_version,
                ProgramVersion = entity.program_version,
                Description = entity.description,
                IsCurrent = entity.is_current
            };
        }
        /// <summary>
        /// 通过数据层对象DbVersion构建实体层DBVersion
        /// </summary>
        /// <param name="dbVersion"></param>
        public static DBVersionEntity Convert(DbVersion dbVersion)
        {
            if (dbVersion == null) return null;
            return new DBVersionEntity()
            {
                dbversion_id = dbVersion.DbVersionId,
                id = dbVersion.Id,
                type = dbVersion.Type,
                db_structure_version = dbVersion.DbStructureVersion,
                rcdb_version = dbVersion.RcdbVersion,
                program_version = dbVersion.ProgramVersion,
                description = dbVersion.Description,
                is_current = dbVersion.IsCurrent
            };
        }
        #endregion
        #region 二维码和条形码
        /// <summary>
        /// Turns each stored id into a cached object: two files and two blocks from
        /// DbDataService.Files and Blocks, and the name parameter through GetDbParam.
        /// </summary>
        public static UIDBTableTwoDlink Convert(TableTwoDLinkDataEntity entity)
        {
            if (entity == null) return null;
            var linkrelationById = new UIDBTableTwoDlink()
            {
                TableTwoDlinkDataId = entity.table_two_dlink_data_id,
                TwoDimenFile = DbDataService.Files.FirstOrDefault(f => f.FileId == entity.two_dimen_file_id),
                TwoDimenBlock = DbDataService.Blocks.FirstOrDefault(x => x.BlockId == entity.two_dimen_block_id),
                OneDimenFile = DbDataService.Files.FirstOrDefault(f => f.FileId == entity.one_dimen_file_id),
                OneDimenBlock = DbDataService.Blocks.FirstOrDefault(x => x.BlockId == entity.one_dimen_block_id),
                OneDimennameparam = DbDataService.GetDbParam(entity.one_dimen_name_param_id)
            };
            // All-or-nothing: if any of the five lookups finds nothing, null is returned, so a
            // caller never receives a partly resolved UIDBTableTwoDlink. For example, a row whose
            // one_dimen_block_id matches no cached block yields null even when the other four
            // resolved.
            if (linkrelationById.TwoDimenFile == null || linkrelationById.TwoDimenBlock == null ||
                linkrelationById.OneDimenFile == null ||linkrelationById.OneDimenBlock == null
                ||null==linkrelationById.OneDimennameparam) return null;
            return linkrelationById;
        }
        #endregion
    }
}
