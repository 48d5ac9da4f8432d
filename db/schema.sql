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

DROP TABLE IF EXISTS FamiliarDiagnose;
CREATE TABLE FamiliarDiagnose (
  ID INT NOT NULL,
  PRIMARY KEY (ID)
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

DROP TABLE IF EXISTS modules;
CREATE TABLE modules (
  id INT NOT NULL,
  guid TEXT NULL,
  assid INT NULL DEFAULT 0,
  typename TEXT NULL,
  FullName TEXT NULL,
  PRIMARY KEY (id)
);

DROP TABLE IF EXISTS Role;
CREATE TABLE Role (
  id INT NOT NULL AUTO_INCREMENT,
  RoleNmae TEXT NULL,
  tczl INT NULL DEFAULT 0,
  PRIMARY KEY (id)
);

DROP TABLE IF EXISTS RoleCD;
CREATE TABLE RoleCD (
  roleid INT NOT NULL,
  menuid INT NOT NULL,
  PRIMARY KEY (roleid, menuid)
);

DROP TABLE IF EXISTS SYS_ASS;
CREATE TABLE SYS_ASS (
  id INT NOT NULL,
  guid TEXT NULL,
  assname TEXT NULL,
  dllname TEXT NULL,
  PRIMARY KEY (id)
);

DROP TABLE IF EXISTS SYS_MENU;
CREATE TABLE SYS_MENU (
  id INT NOT NULL,
  menuname TEXT NULL,
  mtype TINYINT UNSIGNED NULL DEFAULT 0,
  opentype TINYINT UNSIGNED NULL DEFAULT 0,
  pid INT NULL DEFAULT 0,
  px INT NULL DEFAULT 0,
  modulesid INT NULL DEFAULT 0,
  PRIMARY KEY (id)
);

DROP TABLE IF EXISTS t_bwwh;
CREATE TABLE t_bwwh (
  jcxm INT NOT NULL,
  xssx INT NOT NULL,
  PRIMARY KEY (jcxm, xssx)
);

DROP TABLE IF EXISTS t_czygl;
CREATE TABLE t_czygl (
  czym VARCHAR(100) NOT NULL,
  czymm TEXT NULL,
  zhuxiao INT NULL DEFAULT 0,
  ygbm SMALLINT NULL DEFAULT 0,
  image LONGBLOB NULL,
  image1 LONGBLOB NULL,
  PRIMARY KEY (czym)
);

DROP TABLE IF EXISTS t_czylrqx;
CREATE TABLE t_czylrqx (
  czy VARCHAR(100) NOT NULL,
  ksbm INT NOT NULL,
  PRIMARY KEY (czy, ksbm)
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

DROP TABLE IF EXISTS t_htxmb;
CREATE TABLE t_htxmb (
  htfzbm INT NOT NULL,
  zhbm INT NOT NULL,
  PRIMARY KEY (htfzbm, zhbm)
);

DROP TABLE IF EXISTS t_jbk;
CREATE TABLE t_jbk (
  jbbm INT NOT NULL,
  ksbm INT NULL DEFAULT 0,
  PRIMARY KEY (jbbm)
);

DROP TABLE IF EXISTS t_jcxm;
CREATE TABLE t_jcxm (
  jcxmbm INT NOT NULL,
  ksbm INT NULL DEFAULT 0,
  xssx INT NULL DEFAULT 0,
  zhuxiao SMALLINT NULL DEFAULT 0,
  jcxmmc TEXT NULL,
  PRIMARY KEY (jcxmbm)
);

DROP TABLE IF EXISTS t_jgwh;
CREATE TABLE t_jgwh (
  zdxh INT NOT NULL,
  xssx INT NOT NULL,
  jcjg TEXT NULL,
  PRIMARY KEY (zdxh, xssx)
);

DROP TABLE IF EXISTS t_jyms;
CREATE TABLE t_jyms (
  ksbm SMALLINT NOT NULL,
  zyzd VARCHAR(100) NOT NULL,
  zjm TEXT NULL,
  PRIMARY KEY (ksbm, zyzd)
);

DROP TABLE IF EXISTS t_ks;
CREATE TABLE t_ks (
  ksbm INT NOT NULL,
  zhuxiao INT NULL DEFAULT 0,
  ksmc TEXT NULL,
  lx INT NULL DEFAULT 0,
  fddm INT NULL DEFAULT 0,
  kszjm TEXT NULL,
  upflag TEXT NULL,
  zoom TEXT NULL,
  ccks INT NULL DEFAULT 0,
  kszdjg TEXT NULL,
  bgbt TEXT NULL,
  PRIMARY KEY (ksbm)
);

DROP TABLE IF EXISTS t_ksjb;
CREATE TABLE t_ksjb (
  jbbm INT NOT NULL,
  PRIMARY KEY (jbbm)
);

DROP TABLE IF EXISTS t_tcxmmx;
CREATE TABLE t_tcxmmx (
  tcbm SMALLINT NOT NULL,
  zhbm INT NOT NULL,
  PRIMARY KEY (tcbm, zhbm)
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
  zjm TEXT NULL,
  zhuxiao INT NULL DEFAULT 0,
  xm TEXT NULL,
  ssks INT NULL DEFAULT 0,
  yydm SMALLINT NULL DEFAULT 0,
  PRIMARY KEY (bm)
);

DROP TABLE IF EXISTS t_zhxm;
CREATE TABLE t_zhxm (
  zhbm INT NOT NULL,
  ksbm INT NULL DEFAULT 0,
  fddm INT NULL DEFAULT 0,
  zhuxiao TEXT NULL,
  xssx INT NULL DEFAULT 0,
  zjm TEXT NULL,
  xb SMALLINT NULL DEFAULT 0,
  hyzk SMALLINT NULL DEFAULT 0,
  zhmc TEXT NULL,
  jg_v DECIMAL(18,4) NULL DEFAULT 0,
  mzjg_v DECIMAL(18,4) NULL DEFAULT 0,
  wsbj SMALLINT NULL DEFAULT 0,
  PRIMARY KEY (zhbm)
);

DROP TABLE IF EXISTS t_zhxmmx;
CREATE TABLE t_zhxmmx (
  zhbm INT NOT NULL,
  xmbm INT NOT NULL,
  PRIMARY KEY (zhbm, xmbm)
);

DROP TABLE IF EXISTS ts_ddxmb;
CREATE TABLE ts_ddxmb (
  ddfzbm INT NOT NULL,
  zhbm INT NOT NULL,
  PRIMARY KEY (ddfzbm, zhbm)
);
-- END entity tables
