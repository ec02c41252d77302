-- The DocSystem database that the search page reads: its schema and a small seed.
CREATE TABLE DocType (Id INTEGER PRIMARY KEY, Name TEXT NOT NULL);

-- SourceId is the id the sign-in knows a user by.
CREATE TABLE OgUser (Id INTEGER PRIMARY KEY, SourceId TEXT NOT NULL, Name TEXT NOT NULL);
CREATE TABLE OgUserDocRole (UserId INTEGER NOT NULL, PropertyId TEXT NOT NULL);

-- A security class is given to the users (OgUser.Id) and roles (PropertyId) that its lists name.
CREATE TABLE SecurityClass (Id INTEGER PRIMARY KEY, Name TEXT NOT NULL, SecurityValue INTEGER NOT NULL,
    UserId TEXT NOT NULL DEFAULT '', UserRoleId TEXT NOT NULL DEFAULT '', SysRoleId TEXT NOT NULL DEFAULT '');

-- The search index: documents (Type 'Document', ParentID their volume) and the files attached
-- to them (Type 'File', ParentID the document's RelateID).
CREATE TABLE QueryCloud (Id INTEGER PRIMARY KEY, Type TEXT NOT NULL, RelateID TEXT NOT NULL,
    NodeTypeID TEXT NOT NULL, DocTypeId INTEGER NOT NULL, NodeTypeType TEXT NOT NULL, Style TEXT NOT NULL,
    RelateCode TEXT NOT NULL DEFAULT '', Abstract TEXT NOT NULL DEFAULT '', ParentID TEXT NOT NULL DEFAULT '',
    ExtendFileName TEXT NOT NULL DEFAULT '', Content TEXT NOT NULL DEFAULT '', CreateTime TEXT NOT NULL,
    SecurityValue INTEGER NOT NULL);

INSERT INTO DocType VALUES (1, '文书档案'), (2, '合同档案'), (3, '科技档案');

INSERT INTO OgUser VALUES (1, 'zhangsan', '张三'), (2, 'lisi', '李四');
INSERT INTO OgUserDocRole VALUES (1, 'Archivist');
INSERT INTO SecurityClass (Id, Name, SecurityValue, UserId, UserRoleId) VALUES
    (1, '公开', 1, '1,2', ''),
    (2, '内部', 2, '', 'Archivist');

INSERT INTO QueryCloud (Type, RelateID, NodeTypeID, DocTypeId, NodeTypeType, Style, RelateCode, Abstract, ParentID, Content, CreateTime, SecurityValue) VALUES
    ('Document', '1', '1', 1, '1', '2025年度工作报告', 'WS-2025-001', '本档案收录公司2025年度工作报告。', 'V1', '全年完成各项工作。', '2025-12-30', 1),
    ('Document', '2', '1', 1, '1', '2026年度工作报告', 'WS-2026-001', '本档案收录公司2026年度工作报告。', 'V2', '全年完成各项工作。', '2026-11-30', 1),
    ('Document', '3', '1', 1, '1', '办公室搬迁通知', 'WS-2026-002', '本档案收录办公室搬迁的通知。', 'V2', '办公室迁至新楼。', '2026-03-15', 1),
    ('Document', '4', '2', 2, '1', '供应商年度工作报告', 'HT-2026-001', '本档案收录供应商的年度工作报告。', 'V3', '供货情况。', '2026-06-01', 1),
    ('Document', '5', '2', 2, '1', '设备采购合同', 'HT-2026-002', '本档案收录设备采购合同及其审批。', 'V3', '合同金额与交货期。', '2026-04-20', 2),
    ('Document', '6', '3', 3, '1', '桥梁设计说明', 'KJ-2026-001', '本档案收录桥梁设计的说明。', 'V4', '结构与荷载。', '2026-02-10', 1),
    ('Document', '7', '3', 3, '1', '桥梁检测报告', 'KJ-2026-002', '本档案收录桥梁检测的报告。', 'V4', '裂缝与挠度。', '2026-08-08', 2);

INSERT INTO QueryCloud (Type, RelateID, NodeTypeID, DocTypeId, NodeTypeType, Style, Abstract, ParentID, ExtendFileName, Content, CreateTime, SecurityValue) VALUES
    ('File', '11', '1', 1, '2', '2025年度工作报告正文.doc', '工作报告正文', '1', 'doc', '2025年度工作报告：全年完成各项工作。', '2025-12-30', 1),
    ('File', '12', '1', 1, '2', '2025年度工作报告附表.xls', '工作报告附表', '1', 'xls', '年度工作报告附表：各部门数据。', '2025-12-29', 1),
    ('File', '13', '1', 1, '2', '2026年度工作报告.pdf', '工作报告扫描件', '2', 'pdf', '2026年度工作报告全文。', '2026-11-30', 1),
    ('File', '14', '1', 1, '2', '搬迁通知.doc', '通知正文', '3', 'doc', '办公室迁至新楼。', '2026-03-15', 1),
    ('File', '15', '2', 2, '2', '设备采购合同扫描件.pdf', '合同扫描件', '5', 'pdf', '设备采购合同全文。', '2026-04-20', 2);
