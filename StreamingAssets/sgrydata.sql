-- Name parts for the random nickname (NamePanel joins a random Name01 surname, Name02 and Name03 given-name
-- character), and WrongName the words a nickname may not contain.
-- Build: sqlite3 sgrydata.db < sgrydata.sql
CREATE TABLE Name(Name01 TEXT, Name02 TEXT, Name03 TEXT);
CREATE TABLE WrongName(Name TEXT);
INSERT INTO Name VALUES('王', '子', '安');
INSERT INTO Name VALUES('李', '文', '远');
INSERT INTO Name VALUES('张', '明', '轩');
INSERT INTO Name VALUES('刘', '云', '达');
INSERT INTO Name VALUES('陈', '志', '峰');
INSERT INTO Name VALUES('赵', '德', '川');
INSERT INTO Name VALUES('孙', '伯', '然');
INSERT INTO Name VALUES('周', '仲', '衡');
INSERT INTO WrongName VALUES('管理员');
INSERT INTO WrongName VALUES('客服');
INSERT INTO WrongName VALUES('系统');
INSERT INTO WrongName VALUES('官方');
