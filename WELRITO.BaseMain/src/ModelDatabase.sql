-- The model database the program starts with, in its plainest working form (DBService's Load
-- needs a current RCDB version and at least one block and one parameter): the RCDB version of
-- RCDB/Revison.txt and one product of one file, one basic block and one uint parameter (GenFile makes a
-- template's RCDB file only of blocks that fill whole 4-byte words).
INSERT INTO "db_version" ("dbversion_id", "is_current", "rcdb_version") VALUES (1, 1, 'V4.0.00.000');
INSERT INTO "product" ("product_id", "id", "nameEn", "type") VALUES (1, 301, 'Radio', 1);
INSERT INTO "file" ("file_id", "id", "name", "file_type", "fileexport_type", "visible") VALUES (1, 21, 'Basic', 0, 0, 1);
INSERT INTO "product_file_link" ("product_id", "file_id", "index") VALUES (1, 1, 0);
INSERT INTO "block" ("block_id", "id", "alias_en", "alias_cn", "block_type", "x_length", "default_count") VALUES (1, 101, 'Audio', '音频', 0, 1, 1);
INSERT INTO "file_block_link" ("file_id", "block_id", "index") VALUES (1, 1, 0);
INSERT INTO "param" ("param_id", "id", "alias_en", "alias_cn", "len", "data_unit_type", "default_value_en", "default_value_cn") VALUES (1, 1001, 'Volume', '音量', 1, 7, '5', '5');
INSERT INTO "block_param_link" ("block_id", "param_id", "index") VALUES (1, 1, 0);
-- The UI layout the editor's page tree reads (DataBaseAdapter.GetCategory, 045 UIPageNodeEntityFactory): the product
-- type's appearance model (ProductId 1, ProductType.IXSANIX, the type a template of this model number gets) with one
-- category holding one page with one basic group of parameter 1001 (links name the rows' param_id). Visible 0 shows;
-- PermissionType 0 is the customer's. The model number groups the hide checks read (048 DisplayServer) match every
-- model number beginning with 7, as the shipped one does: one of UI links (related_linkType 1), one of parameters.
INSERT INTO "ui_appearance_model" ("OnlyId", "Id", "NameCn", "NameEn", "Index", "Visible", "ProductId") VALUES (1, 1, '电台', 'Radio', 0, 0, 1);
INSERT INTO "ui_category" ("Id", "NameCn", "NameEn", "Visible") VALUES (1, '基本', 'Basic', 0);
INSERT INTO "ui_model_category_link" ("Id", "CategoryId", "Index", "ModelOnlyId") VALUES (1, 1, 0, 1);
INSERT INTO "ui_page" ("Id", "NameCn", "NameEn", "Visible", "Type") VALUES (1, '音频', 'Audio', 0, 0);
INSERT INTO "ui_category_page_link" ("Id", "CategoryId", "PageId", "Index") VALUES (1, 1, 1, 0);
INSERT INTO "ui_group" ("Id", "NameCn", "NameEn", "GroupType", "Visible", "PermissionType") VALUES (1, '音频', 'Audio', 0, 0, 0);
INSERT INTO "ui_page_group_link" ("Id", "PageId", "GroupId", "Index") VALUES (1, 1, 1, 0);
INSERT INTO "ui_group_param_link" ("Id", "GroupId", "ParamId", "Index") VALUES (1, 1, 1, 0);
INSERT INTO "model_number_ui_main_group" ("id", "model_number_group_id", "start_index", "length", "value", "related_linkType") VALUES (1, 1, 1, 1, '7', 1);
INSERT INTO "model_number_main_group" ("model_number_main_group_id", "model_number_group_id", "start_index", "length", "value") VALUES (1, 1, 1, 1, '7');
