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
