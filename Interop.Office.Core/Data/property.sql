-- 属性库：made as Data\property.db at the toolset's first run (AllData.getDBMethod).
-- PPName：自定义属性的定义。零件属性/装配属性/工程图属性：在哪种文档中填写；InGeneral：写入文档的（而不是配置的）
-- 自定义属性；二级名称：文档中没有属性名称时改用的名称；关联数据：下拉内容的类别（FillDataList），或 日期、
-- 当前文件名、材料名称；默认值：SW-Material 等 "SW-" 开头的为链接；保存最后值：没有值时填上次填写的值；
-- 数据类型：整数/小数/文字/日期/是或否；UserAdd：用户添加的（可删除）。
create table [PPName] (
	[编号] integer primary key autoincrement,
	[属性名称] varchar(50) not null default '',
	[二级名称] varchar(50) not null default '',
	[MDName] varchar(50) not null default '',
	[排序号] int not null default 0,
	[默认值] varchar(100) not null default '',
	[零件属性] bit not null default 0,
	[装配属性] bit not null default 0,
	[工程图属性] bit not null default 0,
	[InGeneral] bit not null default 0,
	[保存最后值] bit not null default 0,
	[关联数据] varchar(50) not null default '',
	[数据类型] varchar(10) not null default '文字',
	[上级数据] varchar(50) not null default '',
	[下级数据] varchar(50) not null default '',
	[UserAdd] bit not null default 1
);
insert into [PPName]([属性名称],[MDName],[排序号],[默认值],[零件属性],[装配属性],[工程图属性],[InGeneral],[保存最后值],[关联数据],[数据类型],[UserAdd]) values
	('名称','名称',1,'',1,1,1,0,0,'名称','文字',0),
	('代号','代号',2,'',1,1,1,0,0,'','文字',0),
	('材料','材料',3,'SW-Material',1,0,0,0,0,'材料名称','文字',0),
	('数量','数量',4,'1',1,1,0,0,0,'','整数',0),
	('设计','设计',5,'',1,1,1,1,1,'设计人员','文字',0),
	('日期','日期',6,'',1,1,1,1,0,'日期','日期',0),
	('备注','备注',7,'',1,1,1,0,0,'','文字',0);

-- FillDataType：下拉数据的类别；FillDataList：每个类别的数据
create table [FillDataType] (
	[编号] integer primary key autoincrement,
	[类别] varchar(50) not null default '',
	[排序号] int not null default 0
);
insert into [FillDataType]([类别],[排序号]) values ('名称',1),('设计人员',2),('日期',3),('当前文件名',4),('材料名称',5);
create table [FillDataList] (
	[编号] integer primary key autoincrement,
	[类别] varchar(50) not null default '',
	[数据] varchar(100) not null default '',
	[排序号] int not null default 0
);
insert into [FillDataList]([类别],[数据],[排序号]) values ('名称','法兰',1),('名称','轴',2),('名称','支架',3);

-- PMaterial：材料库（密度 g/cm³）
create table [PMaterial] (
	[id] integer primary key autoincrement,
	[名称] varchar(50) not null default '',
	[规格] varchar(50) not null default '',
	[密度] real
);
insert into [PMaterial]([名称],[规格],[密度]) values ('Q235','碳素钢',7.85),('45','碳素钢',7.85),('304','不锈钢',7.93),('6061','铝合金',2.7);
