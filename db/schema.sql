-- The health-check centre's database on MariaDB: one table a entity (columns as the entity's
-- members), the tables that only the given SQL names, and the stored procedures the code calls.
SET NAMES utf8mb4;
SET FOREIGN_KEY_CHECKS = 0;

-- Number counters of GetIdentity: one row a name ("tm_3", "C14SN20261213", "dbo.jjx" ...).
DROP TABLE IF EXISTS sys_identity;
CREATE TABLE sys_identity (
  tablename VARCHAR(100) NOT NULL PRIMARY KEY,
  maxid INT NOT NULL DEFAULT 0
);

DELIMITER //
DROP PROCEDURE IF EXISTS GetIdentity//
-- Reserves needcount consecutive numbers of the counter tablename and returns the first.
CREATE PROCEDURE GetIdentity(IN tablename VARCHAR(100), IN needcount INT)
BEGIN
  INSERT INTO sys_identity(tablename, maxid) VALUES (tablename, needcount)
    ON DUPLICATE KEY UPDATE maxid = maxid + needcount;
  SELECT s.maxid - needcount + 1 FROM sys_identity s WHERE s.tablename = tablename;
END//
DELIMITER ;

-- BEGIN entity tables (db/gen writes this part from src/Entities)
DROP TABLE IF EXISTS czyrole;
CREATE TABLE czyrole (
  czyid VARCHAR(100) NOT NULL,
  roleid INT NOT NULL,
  PRIMARY KEY (czyid, roleid)
);

DROP TABLE IF EXISTS FenDian;
CREATE TABLE FenDian (
  fddm INT NOT NULL,
  PRIMARY KEY (fddm)
);

DROP TABLE IF EXISTS lis_jydl;
CREATE TABLE lis_jydl (
  lisdl INT NOT NULL,
  PRIMARY KEY (lisdl)
);

DROP TABLE IF EXISTS Role;
CREATE TABLE Role (
  id INT NOT NULL,
  RoleNmae TEXT NULL,
  PRIMARY KEY (id)
);

DROP TABLE IF EXISTS t_czygl;
CREATE TABLE t_czygl (
  czym VARCHAR(100) NOT NULL,
  ygbm SMALLINT NULL DEFAULT 0,
  PRIMARY KEY (czym)
);

DROP TABLE IF EXISTS t_grgzb;
CREATE TABLE t_grgzb (
  tm INT NOT NULL,
  xm TEXT NULL,
  xb SMALLINT NULL DEFAULT 0,
  nl SMALLINT NULL DEFAULT 0,
  csrq DATETIME NULL,
  hyh INT NULL DEFAULT 0,
  dh TEXT NULL,
  PRIMARY KEY (tm)
);

DROP TABLE IF EXISTS t_ht;
CREATE TABLE t_ht (
  htbm INT NOT NULL,
  khbm INT NULL DEFAULT 0,
  nd INT NULL DEFAULT 0,
  htbj TEXT NULL,
  yjtjrs INT NULL DEFAULT 0,
  htqsrq DATETIME NULL,
  htjzrq DATETIME NULL,
  khhtlxr TEXT NULL,
  khlxrdh TEXT NULL,
  ywdbdm TEXT NULL,
  htzt SMALLINT NULL DEFAULT 0,
  fddm SMALLINT NULL DEFAULT 0,
  PRIMARY KEY (htbm)
);

DROP TABLE IF EXISTS t_htfzb;
CREATE TABLE t_htfzb (
  htfzbm INT NOT NULL,
  htbm INT NULL DEFAULT 0,
  htfzmc TEXT NULL,
  xb SMALLINT NULL DEFAULT 0,
  nlsx SMALLINT NULL DEFAULT 0,
  nlxx SMALLINT NULL DEFAULT 0,
  hyzk SMALLINT NULL DEFAULT 0,
  sfzj SMALLINT NULL DEFAULT 0,
  gzfbj SMALLINT NULL DEFAULT 0,
  jxgzfbj SMALLINT NULL DEFAULT 0,
  tcbm SMALLINT NULL DEFAULT 0,
  jjx SMALLINT NULL DEFAULT 0,
  fzjg DECIMAL(18,4) NULL DEFAULT 0,
  ssjg DECIMAL(18,4) NULL DEFAULT 0,
  fzzl SMALLINT NULL DEFAULT 0,
  jxzl SMALLINT NULL DEFAULT 0,
  tjlb SMALLINT NULL DEFAULT 0,
  mm TEXT NULL,
  qbfs SMALLINT NULL DEFAULT 0,
  PRIMARY KEY (htfzbm)
);

DROP TABLE IF EXISTS t_htxmb;
CREATE TABLE t_htxmb (
  htfzbm INT NOT NULL,
  zhbm INT NOT NULL,
  upflag SMALLINT NULL DEFAULT 0,
  PRIMARY KEY (htfzbm, zhbm)
);

DROP TABLE IF EXISTS t_kh;
CREATE TABLE t_kh (
  khbm INT NOT NULL,
  khdz TEXT NULL,
  khgddh TEXT NULL,
  khyb TEXT NULL,
  khlxr TEXT NULL,
  khmc TEXT NULL,
  fddm SMALLINT NULL DEFAULT 0,
  zjm TEXT NULL,
  PRIMARY KEY (khbm)
);

DROP TABLE IF EXISTS t_tempdjxm;
CREATE TABLE t_tempdjxm (
  tm INT NOT NULL,
  zhbm INT NOT NULL,
  ztz SMALLINT NULL DEFAULT 0,
  dytmsl SMALLINT NULL DEFAULT 0,
  lissuccess SMALLINT NULL DEFAULT 0,
  djrq DATETIME NULL,
  djsj TEXT NULL,
  PRIMARY KEY (tm, zhbm)
);

DROP TABLE IF EXISTS t_tjjd;
CREATE TABLE t_tjjd (
  tm INT NOT NULL,
  ksbm INT NOT NULL,
  zdjg TEXT NULL,
  zdys TEXT NULL,
  czy TEXT NULL,
  djsj TEXT NULL,
  PRIMARY KEY (tm, ksbm)
);

DROP TABLE IF EXISTS t_tjjg;
CREATE TABLE t_tjjg (
  tm INT NOT NULL,
  xmbm INT NOT NULL,
  jg TEXT NULL,
  cksx TEXT NULL,
  ckxx TEXT NULL,
  czy TEXT NULL,
  PRIMARY KEY (tm, xmbm)
);

DROP TABLE IF EXISTS t_ttgzb;
CREATE TABLE t_ttgzb (
  tm INT NOT NULL,
  xm TEXT NULL,
  xb SMALLINT NULL DEFAULT 0,
  nl SMALLINT NULL DEFAULT 0,
  csrq DATETIME NULL,
  hyh INT NULL DEFAULT 0,
  tel TEXT NULL,
  PRIMARY KEY (tm)
);

DROP TABLE IF EXISTS t_ygzd;
CREATE TABLE t_ygzd (
  bm SMALLINT NOT NULL,
  xm TEXT NULL,
  zhuxiao SMALLINT NULL DEFAULT 0,
  PRIMARY KEY (bm)
);

DROP TABLE IF EXISTS t_zhxm;
CREATE TABLE t_zhxm (
  zhbm INT NOT NULL,
  PRIMARY KEY (zhbm)
);

DROP TABLE IF EXISTS ts_dd;
CREATE TABLE ts_dd (
  ddbm INT NOT NULL AUTO_INCREMENT,
  khbm INT NULL DEFAULT 0,
  ddzt INT NULL DEFAULT 0,
  xsshtg INT NULL DEFAULT 0,
  xsshczy TEXT NULL,
  xsshyj TEXT NULL,
  cwshtg INT NULL DEFAULT 0,
  cwshczy TEXT NULL,
  cwshyj TEXT NULL,
  nd INT NULL DEFAULT 0,
  ddbj TEXT NULL,
  yjtjrs INT NULL DEFAULT 0,
  qsrq DATETIME NULL,
  jzrq DATETIME NULL,
  fddm SMALLINT NULL DEFAULT 0,
  xsczy TEXT NULL,
  PRIMARY KEY (ddbm)
);

DROP TABLE IF EXISTS ts_ddfzb;
CREATE TABLE ts_ddfzb (
  ddfzbm INT NOT NULL AUTO_INCREMENT,
  ddbm INT NULL DEFAULT 0,
  ddfzmc TEXT NULL,
  xb SMALLINT NULL DEFAULT 0,
  nlsx SMALLINT NULL DEFAULT 0,
  nlxx SMALLINT NULL DEFAULT 0,
  hyzk SMALLINT NULL DEFAULT 0,
  sfzj SMALLINT NULL DEFAULT 0,
  gzfbj SMALLINT NULL DEFAULT 0,
  jxgzfbj SMALLINT NULL DEFAULT 0,
  tcbm SMALLINT NULL DEFAULT 0,
  jjx SMALLINT NULL DEFAULT 0,
  fzjg DECIMAL(18,4) NULL DEFAULT 0,
  ssjg DECIMAL(18,4) NULL DEFAULT 0,
  fzzl SMALLINT NULL DEFAULT 0,
  jxzl SMALLINT NULL DEFAULT 0,
  tjlb SMALLINT NULL DEFAULT 0,
  mm TEXT NULL,
  qbfs SMALLINT NULL DEFAULT 0,
  PRIMARY KEY (ddfzbm)
);

DROP TABLE IF EXISTS ts_ddxmb;
CREATE TABLE ts_ddxmb (
  id INT NOT NULL AUTO_INCREMENT,
  ddfzbm INT NULL DEFAULT 0,
  zhbm INT NULL DEFAULT 0,
  upflag SMALLINT NULL DEFAULT 0,
  PRIMARY KEY (id)
);

DROP TABLE IF EXISTS ts_hangye;
CREATE TABLE ts_hangye (
  hangyebm INT NOT NULL,
  hangyemc TEXT NULL,
  PRIMARY KEY (hangyebm)
);

DROP TABLE IF EXISTS ts_kh;
CREATE TABLE ts_kh (
  khbm INT NOT NULL AUTO_INCREMENT,
  khmc TEXT NULL,
  khdz TEXT NULL,
  khdh TEXT NULL,
  khzy TEXT NULL,
  zjm TEXT NULL,
  fddm SMALLINT NULL DEFAULT 0,
  PRIMARY KEY (khbm)
);

DROP TABLE IF EXISTS ts_khlx;
CREATE TABLE ts_khlx (
  khlxbm INT NOT NULL,
  khlxmc TEXT NULL,
  PRIMARY KEY (khlxbm)
);

DROP TABLE IF EXISTS ts_khlxr;
CREATE TABLE ts_khlxr (
  lxrbm INT NOT NULL AUTO_INCREMENT,
  khbm INT NULL DEFAULT 0,
  xm TEXT NULL,
  PRIMARY KEY (lxrbm)
);

DROP TABLE IF EXISTS ts_khly;
CREATE TABLE ts_khly (
  khlybm INT NOT NULL,
  khlymc TEXT NULL,
  PRIMARY KEY (khlybm)
);

DROP TABLE IF EXISTS ts_khzt;
CREATE TABLE ts_khzt (
  khztbm INT NOT NULL,
  khztmc TEXT NULL,
  PRIMARY KEY (khztbm)
);

DROP TABLE IF EXISTS ts_quyu;
CREATE TABLE ts_quyu (
  quyubm INT NOT NULL,
  quyumc TEXT NULL,
  PRIMARY KEY (quyubm)
);
-- END entity tables
