-- Schema of the model database (DataBaseName, e.g. XMLToolCompactData.sdf) that DBService reads
-- through XMLStudio.DBService.DAL: one table per entity type in DAL/Entities, named after it in
-- snake case, with one column per property. Make a database with: sqlite3 XMLToolCompactData.sdf < DBService.Schema.sql

CREATE TABLE "block" (
    "block_id" INTEGER,
    "id" INTEGER,
    "alias_en" TEXT,
    "alias_cn" TEXT,
    "block_type" INTEGER,
    "size" INTEGER,
    "x_length" INTEGER,
    "y_length" INTEGER,
    "delete_flag" INTEGER,
    "default_count" INTEGER,
    "visible" INTEGER,
    "defalut_count_cps" INTEGER,
    "block_ver" INTEGER,
    "isassist" INTEGER
);

CREATE TABLE "block_folder" (
    "block_folder_id" INTEGER,
    "sub_folder" INTEGER,
    "name" TEXT,
    "index" INTEGER
);

CREATE TABLE "block_folder_link" (
    "block_id" INTEGER,
    "block_folder_id" INTEGER,
    "index" INTEGER,
    "blockfolder_link_id" INTEGER
);

CREATE TABLE "block_param_link" (
    "block_id" INTEGER,
    "param_id" INTEGER,
    "index" INTEGER,
    "blockparam_link_id" INTEGER
);

CREATE TABLE "configuration" (
    "key" INTEGER,
    "value" INTEGER,
    "description" TEXT,
    "configuration_id" INTEGER
);

CREATE TABLE "db_version" (
    "dbversion_id" INTEGER,
    "id" INTEGER,
    "type" INTEGER,
    "db_structure_version" TEXT,
    "rcdb_version" TEXT,
    "program_version" TEXT,
    "description" TEXT,
    "is_current" INTEGER
);

CREATE TABLE "default_range_value" (
    "default_range_value_id" INTEGER,
    "param_id" INTEGER,
    "language_type" INTEGER,
    "range_value" TEXT,
    "prefix" TEXT,
    "different_version" INTEGER,
    "Index" INTEGER,
    "ram_min" TEXT,
    "ram_max" TEXT,
    "ram_step" TEXT,
    "ui_min" TEXT,
    "ui_max" TEXT,
    "ui_step" TEXT,
    "ram_point_value" TEXT,
    "ui_point_value" TEXT,
    "modifytime" DATETIME
);

CREATE TABLE "file" (
    "file_id" INTEGER,
    "id" INTEGER,
    "name" TEXT,
    "ap_no_read_flag" INTEGER,
    "cps_no_read_flag" INTEGER,
    "description" TEXT,
    "file_type" INTEGER,
    "visible" INTEGER,
    "IsAttachMent" INTEGER,
    "fileexport_type" INTEGER,
    "region_ver" INTEGER
);

CREATE TABLE "file_block_link" (
    "file_id" INTEGER,
    "block_id" INTEGER,
    "index" INTEGER,
    "description" TEXT,
    "fileblock_link_id" INTEGER
);

CREATE TABLE "file_folder" (
    "file_folder_id" INTEGER,
    "sub_folder" INTEGER,
    "name" TEXT,
    "index" INTEGER
);

CREATE TABLE "file_folder_link" (
    "file_id" INTEGER,
    "file_folder_id" INTEGER,
    "index" INTEGER,
    "filefolder_link_id" INTEGER
);

CREATE TABLE "link_initiative_condition" (
    "link_condition_id" INTEGER,
    "link_initiative_param_id" INTEGER,
    "link_type" INTEGER,
    "condition" TEXT,
    "condition_self_logic" INTEGER,
    "condition_index" INTEGER
);

CREATE TABLE "link_initiative_param" (
    "link_initiative_param_id" INTEGER,
    "link_main_id" INTEGER,
    "param_id" INTEGER,
    "condition_logic_type" INTEGER,
    "param_index" INTEGER
);

CREATE TABLE "link_main" (
    "link_main_id" INTEGER,
    "link_id" INTEGER,
    "link_relation_type" INTEGER,
    "initiative_logic_type" INTEGER,
    "passivity_logic_type" INTEGER,
    "saved_person" TEXT,
    "link_title" TEXT,
    "complex_description" TEXT,
    "time" DATETIME,
    "enable_flag" INTEGER,
    "reserved" TEXT
);

CREATE TABLE "link_model_number" (
    "link_modelnumber_id" INTEGER,
    "link_main_id" INTEGER,
    "model_number" TEXT,
    "model_number_logic_type" INTEGER
);

CREATE TABLE "link_passivity_param" (
    "link_passivity_param_id" INTEGER,
    "link_main_id" INTEGER,
    "param_id" INTEGER,
    "condition_logic_type" INTEGER,
    "param_index" INTEGER
);

CREATE TABLE "link_passivity_result" (
    "link_result_id" INTEGER,
    "link_passivity_param_id" INTEGER,
    "link_result_type" INTEGER,
    "result" TEXT,
    "result_self_logic" INTEGER,
    "result_index" INTEGER,
    "result_cn" TEXT
);

CREATE TABLE "link_record" (
    "link_record_id" INTEGER,
    "link_main_id" INTEGER,
    "use_to" INTEGER,
    "time" DATETIME,
    "description" TEXT,
    "edit_person" TEXT,
    "respond_person" TEXT,
    "cps_version" TEXT
);

CREATE TABLE "model_number_default_group_link" (
    "model_number_default_group_link_id" INTEGER,
    "model_number_group_id" INTEGER,
    "param_id" INTEGER,
    "default_cn" TEXT,
    "default_en" TEXT,
    "reserve" TEXT
);

CREATE TABLE "model_number_description" (
    "modelnumberitem_id" INTEGER,
    "subtype_namecn" TEXT,
    "subtype_nameen" TEXT,
    "series_name" TEXT,
    "model_description" TEXT,
    "model_number" TEXT,
    "modelnumberdescription_id" INTEGER,
    "subtype_id" INTEGER,
    "series_id" INTEGER,
    "model_id" INTEGER
);

CREATE TABLE "model_number_main_group" (
    "model_number_main_group_id" INTEGER,
    "model_number_group_id" INTEGER,
    "start_index" INTEGER,
    "length" INTEGER,
    "value" TEXT,
    "param_id" INTEGER,
    "link_type" INTEGER
);

CREATE TABLE "model_number_range_group_link" (
    "model_number_range_group_link_id" INTEGER,
    "default_group_id" INTEGER,
    "param_id" INTEGER,
    "language_type" INTEGER,
    "prefix" TEXT,
    "range_value" TEXT,
    "Index" INTEGER,
    "modifytime" DATETIME
);

CREATE TABLE "model_number_type_rule" (
    "Id" INTEGER,
    "RuleType" INTEGER,
    "ModelRuleType" INTEGER
);

CREATE TABLE "model_number_ui_link" (
    "link_id" INTEGER,
    "model_number_group_id" INTEGER,
    "link_type" INTEGER,
    "relatedUI_id" INTEGER,
    "related_property_type" INTEGER,
    "property_value" TEXT
);

CREATE TABLE "model_number_ui_main_group" (
    "id" INTEGER,
    "model_number_group_id" INTEGER,
    "start_index" INTEGER,
    "length" INTEGER,
    "value" TEXT,
    "releted_id" INTEGER,
    "related_linkType" INTEGER
);

CREATE TABLE "model_number_visible_group_link" (
    "default_group_id" INTEGER,
    "param_id" INTEGER,
    "is_visible" INTEGER,
    "model_number_visible_group_link_id" INTEGER
);

CREATE TABLE "note_block" (
    "note_id" INTEGER,
    "time" DATETIME,
    "name" TEXT,
    "block_id" INTEGER,
    "detail_content" TEXT
);

CREATE TABLE "note_file" (
    "note_id" INTEGER,
    "time" DATETIME,
    "name" TEXT,
    "file_id" INTEGER,
    "detail_content" TEXT
);

CREATE TABLE "note_param" (
    "note_id" INTEGER,
    "time" DATETIME,
    "name" TEXT,
    "param_id" INTEGER,
    "detail_content" TEXT
);

CREATE TABLE "note_product" (
    "note_id" INTEGER,
    "time" DATETIME,
    "name" TEXT,
    "product_id" INTEGER,
    "detail_content" TEXT
);

CREATE TABLE "operate_log" (
    "operate_log_id" INTEGER,
    "user_id" INTEGER,
    "dbversion_id" INTEGER,
    "data_id" INTEGER,
    "business_type" INTEGER,
    "su_business_type" INTEGER,
    "operate_detail" TEXT,
    "data_name" TEXT,
    "operate_time" DATETIME
);

CREATE TABLE "param" (
    "param_id" INTEGER,
    "id" INTEGER,
    "delete_flag" INTEGER,
    "bit_flag" INTEGER,
    "identity_flag" INTEGER,
    "param_unit" TEXT,
    "param_unit_cn" TEXT,
    "len" INTEGER,
    "data_unit_type" INTEGER,
    "alias_en" TEXT,
    "alias_cn" TEXT,
    "default_value_en" TEXT,
    "default_value_cn" TEXT,
    "visible" INTEGER,
    "description" TEXT,
    "description_en" TEXT,
    "business_description" INTEGER,
    "duplication_flag" INTEGER,
    "paramType" INTEGER,
    "canbenull" INTEGER,
    "use_default_value_write_flag" INTEGER,
    "can_repeat_flag" INTEGER,
    "range_sort_type" INTEGER,
    "param_name" TEXT,
    "ui_type" INTEGER,
    "min_value" INTEGER,
    "has_long_opt" INTEGER,
    "modifytime" DATETIME
);

CREATE TABLE "param_param_link" (
    "param_parent_id" INTEGER,
    "param_child_id" INTEGER,
    "index" INTEGER,
    "param_param_id" INTEGER,
    "is_default" INTEGER
);

CREATE TABLE "product" (
    "product_id" INTEGER,
    "id" INTEGER,
    "nameEn" TEXT,
    "nameCn" TEXT,
    "type" INTEGER,
    "description" TEXT
);

CREATE TABLE "product_file_link" (
    "product_id" INTEGER,
    "file_id" INTEGER,
    "index" INTEGER,
    "description" TEXT,
    "productfile_link_id" INTEGER
);

CREATE TABLE "product_folder" (
    "product_folder_id" INTEGER,
    "sub_folder" INTEGER,
    "name" TEXT,
    "index" INTEGER
);

CREATE TABLE "product_folder_link" (
    "product_id" INTEGER,
    "product_folder_id" INTEGER,
    "index" INTEGER,
    "productfolder_link_id" INTEGER
);

CREATE TABLE "table_two_d_link_data" (
    "table_two_dlink_data_id" INTEGER,
    "two_dimen_file_id" INTEGER,
    "two_dimen_block_id" INTEGER,
    "one_dimen_file_id" INTEGER,
    "one_dimen_block_id" INTEGER,
    "one_dimen_name_param_id" INTEGER
);

CREATE TABLE "ui_appearance_model" (
    "OnlyId" INTEGER,
    "Id" INTEGER,
    "NameCn" TEXT,
    "NameEn" TEXT,
    "DescriptionCn" TEXT,
    "DescriptionEn" TEXT,
    "Index" INTEGER,
    "Visible" INTEGER,
    "ProductId" INTEGER
);

CREATE TABLE "ui_categories_link" (
    "Id" INTEGER,
    "ParentId" INTEGER,
    "ChildId" INTEGER,
    "Index" INTEGER
);

CREATE TABLE "ui_category" (
    "Id" INTEGER,
    "NameCn" TEXT,
    "NameEn" TEXT,
    "DescriptionCn" TEXT,
    "DescriptionEn" TEXT,
    "Visible" INTEGER,
    "modifytime" DATETIME
);

CREATE TABLE "ui_category_page_link" (
    "Id" INTEGER,
    "CategoryId" INTEGER,
    "PageId" INTEGER,
    "Index" INTEGER
);

CREATE TABLE "ui_group" (
    "Id" INTEGER,
    "NameCn" TEXT,
    "NameEn" TEXT,
    "DescriptionCn" TEXT,
    "DescriptionEn" TEXT,
    "GroupType" INTEGER,
    "Visible" INTEGER,
    "PermissionType" INTEGER,
    "modifytime" DATETIME
);

CREATE TABLE "ui_group_block_link" (
    "Id" INTEGER,
    "GroupId" INTEGER,
    "BlockId" INTEGER,
    "Index" INTEGER
);

CREATE TABLE "ui_group_param_link" (
    "Id" INTEGER,
    "GroupId" INTEGER,
    "ParamId" INTEGER,
    "Index" INTEGER
);

CREATE TABLE "ui_groups_link" (
    "Id" INTEGER,
    "ParentGroupId" INTEGER,
    "ChildGroupId" INTEGER,
    "Index" INTEGER
);

CREATE TABLE "ui_model_category_link" (
    "Id" INTEGER,
    "CategoryId" INTEGER,
    "Index" INTEGER,
    "ModelOnlyId" INTEGER
);

CREATE TABLE "ui_page" (
    "Id" INTEGER,
    "NameCn" TEXT,
    "NameEn" TEXT,
    "DescriptionCn" TEXT,
    "DescriptionEn" TEXT,
    "Visible" INTEGER,
    "Type" INTEGER,
    "modifytime" DATETIME
);

CREATE TABLE "ui_page_group_link" (
    "Id" INTEGER,
    "PageId" INTEGER,
    "GroupId" INTEGER,
    "Index" INTEGER
);

CREATE TABLE "user" (
    "user_id" INTEGER,
    "name" TEXT,
    "ip_address" TEXT,
    "create_time" DATETIME
);
