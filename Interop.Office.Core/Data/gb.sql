-- 标准件库（零件库）：made as Data\gb.db at the toolset's first run (AllData.getDBMethod).
-- index：大类；index_2：子类（FatherID = 大类 ID）；index_3：标准件（ClassID = 子类 ID），TableName 为其规格数据表
-- （尺寸对照表为 TableName_Updata，frmAll_Import 建立），FileName/FileNameIMG 为零件库目录中的模板与图片。
create table [index] (
	[ID] integer primary key autoincrement,
	[Name] varchar(50) not null,
	[TableName] varchar(50),
	[Sort] int not null default 0
);
create table [index_2] (
	[ID] integer primary key autoincrement,
	[FatherID] int not null,
	[Name] varchar(50) not null,
	[Sort] int not null default 0
);
create table [index_3] (
	[ID] integer primary key autoincrement,
	[Name] varchar(50) not null,
	[GBNumber] varchar(50),
	[ClassID] int not null,
	[TableName] varchar(50),
	[ClassName] varchar(50),
	[FileName] varchar(255),
	[FileNameIMG] varchar(255),
	[Performance] varchar(255),
	[Material] varchar(255)
);
insert into [index]([Name],[TableName],[Sort]) values ('螺栓','螺栓',1);
insert into [index_2]([FatherID],[Name],[Sort]) values (1,'六角头螺栓',1);
