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
DROP TABLE IF EXISTS Advice;
CREATE TABLE Advice (
  ID INT NOT NULL AUTO_INCREMENT,
  Name TEXT NULL,
  Description TEXT NULL,
  PY TEXT NULL,
  PRIMARY KEY (ID)
);

DROP TABLE IF EXISTS FamiliarDiagnose;
CREATE TABLE FamiliarDiagnose (
  ID INT NOT NULL AUTO_INCREMENT,
  Name TEXT NULL,
  Content TEXT NULL,
  RecheckAdvice TEXT NULL,
  MoreAdviceCheckItem TEXT NULL,
  PY TEXT NULL,
  R1 INT NULL DEFAULT 0,
  PRIMARY KEY (ID)
);

DROP TABLE IF EXISTS FenDian;
CREATE TABLE FenDian (
  fddm INT NOT NULL,
  PRIMARY KEY (fddm)
);

DROP TABLE IF EXISTS ItemIndexResultTemplet;
CREATE TABLE ItemIndexResultTemplet (
  ID INT NOT NULL AUTO_INCREMENT,
  ItemIndexID INT NULL DEFAULT 0,
  FamiliarDiagnoseID INT NULL DEFAULT 0,
  AdviceID INT NULL DEFAULT 0,
  IllnessSortID INT NULL DEFAULT 0,
  Description TEXT NULL,
  DescriptionPY TEXT NULL,
  ShowIndex INT NULL DEFAULT 0,
  DefaultSelected INT NULL DEFAULT 0,
  PRIMARY KEY (ID)
);

DROP TABLE IF EXISTS jy_sqd;
CREATE TABLE jy_sqd (
  jytm VARCHAR(100) NOT NULL,
  tm INT NULL DEFAULT 0,
  PRIMARY KEY (jytm)
);

DROP TABLE IF EXISTS jy_sqd_jg;
CREATE TABLE jy_sqd_jg (
  jytm TEXT NULL
);

DROP TABLE IF EXISTS lis_jydl;
CREATE TABLE lis_jydl (
  lisdl INT NOT NULL,
  PRIMARY KEY (lisdl)
);

DROP TABLE IF EXISTS t_ccbg;
CREATE TABLE t_ccbg (
  tmh INT NOT NULL,
  ksbm INT NOT NULL,
  image_path VARCHAR(100) NOT NULL,
  PRIMARY KEY (tmh, ksbm, image_path)
);

DROP TABLE IF EXISTS t_czygl;
CREATE TABLE t_czygl (
  czym VARCHAR(100) NOT NULL,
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

DROP TABLE IF EXISTS T_drxpjl;
CREATE TABLE T_drxpjl (
  xh INT NOT NULL,
  rq DATETIME NULL,
  tm INT NULL DEFAULT 0,
  xm TEXT NULL,
  sex SMALLINT NULL DEFAULT 0,
  age SMALLINT NULL DEFAULT 0,
  dw TEXT NULL,
  hyh INT NULL DEFAULT 0,
  bank INT NULL DEFAULT 0,
  cash INT NULL DEFAULT 0,
  checkpaper INT NULL DEFAULT 0,
  jzcard TEXT NULL,
  jzmoney INT NULL DEFAULT 0,
  nomoney INT NULL DEFAULT 0,
  paper INT NULL DEFAULT 0,
  pay INT NULL DEFAULT 0,
  sfjx SMALLINT NULL DEFAULT 0,
  sftf SMALLINT NULL DEFAULT 0,
  shouldpay INT NULL DEFAULT 0,
  tccard TEXT NULL,
  tcorfzname TEXT NULL,
  shouka INT NULL DEFAULT 0,
  sfczy TEXT NULL,
  PRIMARY KEY (xh)
);

DROP TABLE IF EXISTS t_fq;
CREATE TABLE t_fq (
  tm INT NOT NULL,
  zhbm INT NOT NULL,
  fddm SMALLINT NOT NULL,
  czy TEXT NULL,
  PRIMARY KEY (tm, zhbm, fddm)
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
  tmztz SMALLINT NULL DEFAULT 0,
  sfzh TEXT NULL,
  image TEXT NULL,
  tjrq DATETIME NULL,
  hfbz SMALLINT NULL DEFAULT 0,
  fddm SMALLINT NULL DEFAULT 0,
  dyrq DATETIME NULL,
  printczy TEXT NULL,
  dxtj SMALLINT NULL DEFAULT 0,
  tcbm INT NULL DEFAULT 0,
  bz TEXT NULL,
  dz TEXT NULL,
  zjm TEXT NULL,
  dysj TEXT NULL,
  PRIMARY KEY (tm)
);

DROP TABLE IF EXISTS t_ht;
CREATE TABLE t_ht (
  htbm INT NOT NULL,
  khbm INT NULL DEFAULT 0,
  htbj TEXT NULL,
  fddm SMALLINT NULL DEFAULT 0,
  ywdbdm TEXT NULL,
  PRIMARY KEY (htbm)
);

DROP TABLE IF EXISTS t_htfzb;
CREATE TABLE t_htfzb (
  htfzbm INT NOT NULL,
  htfzmc TEXT NULL,
  ssjg INT NULL DEFAULT 0,
  tcbm INT NULL DEFAULT 0,
  PRIMARY KEY (htfzbm)
);

DROP TABLE IF EXISTS t_hzfx;
CREATE TABLE t_hzfx (
  tm INT NOT NULL,
  fx TEXT NULL,
  fddm SMALLINT NULL DEFAULT 0,
  zt SMALLINT NULL DEFAULT 0,
  czy TEXT NULL,
  shtg SMALLINT NULL DEFAULT 0,
  upflag SMALLINT NULL DEFAULT 0,
  PRIMARY KEY (tm)
);

DROP TABLE IF EXISTS t_jbk;
CREATE TABLE t_jbk (
  jbbm INT NOT NULL,
  jbmc TEXT NULL,
  zjm TEXT NULL,
  txnr TEXT NULL,
  PRIMARY KEY (jbbm)
);

DROP TABLE IF EXISTS t_jbtj;
CREATE TABLE t_jbtj (
  tm INT NOT NULL,
  jbbm INT NOT NULL,
  upflag INT NOT NULL,
  fddm SMALLINT NOT NULL,
  PRIMARY KEY (tm, jbbm, upflag, fddm)
);

DROP TABLE IF EXISTS t_jbtj1;
CREATE TABLE t_jbtj1 (
  tm INT NOT NULL,
  jbbm INT NOT NULL,
  PRIMARY KEY (tm, jbbm)
);

DROP TABLE IF EXISTS t_jcxm;
CREATE TABLE t_jcxm (
  jcxmbm INT NOT NULL,
  jcxmmc TEXT NULL,
  dw TEXT NULL,
  zcjg TEXT NULL,
  cksx DOUBLE NULL DEFAULT 0,
  ckxx DOUBLE NULL DEFAULT 0,
  cksx1 DOUBLE NULL DEFAULT 0,
  ckxx1 DOUBLE NULL DEFAULT 0,
  lis TEXT NULL,
  ksbm INT NULL DEFAULT 0,
  lx INT NULL DEFAULT 0,
  xb SMALLINT NULL DEFAULT 0,
  xssx INT NULL DEFAULT 0,
  PRIMARY KEY (jcxmbm)
);

DROP TABLE IF EXISTS t_jglr;
CREATE TABLE t_jglr (
  jcbm INT NULL DEFAULT 0,
  dw TEXT NULL,
  xmmc TEXT NULL,
  flag INT NULL DEFAULT 0,
  ksbm INT NULL DEFAULT 0,
  zhbm INT NULL DEFAULT 0,
  zcjg TEXT NULL,
  cksx TEXT NULL,
  ckxx TEXT NULL
);

DROP TABLE IF EXISTS t_jyms;
CREATE TABLE t_jyms (
  ksbm SMALLINT NULL DEFAULT 0,
  zyzd TEXT NULL,
  jcjy TEXT NULL
);

DROP TABLE IF EXISTS t_kh;
CREATE TABLE t_kh (
  khbm INT NOT NULL,
  khmc TEXT NULL,
  khdz TEXT NULL,
  khlxr TEXT NULL,
  PRIMARY KEY (khbm)
);

DROP TABLE IF EXISTS t_ks;
CREATE TABLE t_ks (
  ksbm INT NOT NULL,
  ksmc TEXT NULL,
  xssx INT NULL DEFAULT 0,
  lx INT NULL DEFAULT 0,
  zhuxiao INT NULL DEFAULT 0,
  fxsx INT NULL DEFAULT 0,
  bglk TEXT NULL,
  zdmc TEXT NULL,
  PRIMARY KEY (ksbm)
);

DROP TABLE IF EXISTS t_kszdjg;
CREATE TABLE t_kszdjg (
  jcxmbm INT NOT NULL,
  ksbm INT NULL DEFAULT 0,
  zdjg VARCHAR(100) NOT NULL,
  jbbm INT NULL DEFAULT 0,
  xssx INT NULL DEFAULT 0,
  PRIMARY KEY (jcxmbm, zdjg)
);

DROP TABLE IF EXISTS t_tc;
CREATE TABLE t_tc (
  tcbm INT NOT NULL,
  tcmc TEXT NULL,
  PRIMARY KEY (tcbm)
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
  ksbm INT NULL DEFAULT 0,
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
  czys TEXT NULL,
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
  htbm INT NULL DEFAULT 0,
  tmztz SMALLINT NULL DEFAULT 0,
  sfzh TEXT NULL,
  image TEXT NULL,
  tjrq DATETIME NULL,
  htfzbm INT NULL DEFAULT 0,
  hyzk SMALLINT NULL DEFAULT 0,
  tjzje INT NULL DEFAULT 0,
  dyrq DATETIME NULL,
  fddm SMALLINT NULL DEFAULT 0,
  printczy TEXT NULL,
  ygh TEXT NULL,
  ssbm TEXT NULL,
  bz TEXT NULL,
  zjm TEXT NULL,
  dysj TEXT NULL,
  PRIMARY KEY (tm)
);

DROP TABLE IF EXISTS t_ygzd;
CREATE TABLE t_ygzd (
  bm SMALLINT NOT NULL,
  xm TEXT NULL,
  PRIMARY KEY (bm)
);

DROP TABLE IF EXISTS t_zhxm;
CREATE TABLE t_zhxm (
  zhbm INT NOT NULL,
  zhmc TEXT NULL,
  ksbm INT NULL DEFAULT 0,
  xssx INT NULL DEFAULT 0,
  jclb INT NULL DEFAULT 0,
  zhuxiao TEXT NULL,
  wsbj INT NULL DEFAULT 0,
  wsjg TEXT NULL,
  PRIMARY KEY (zhbm)
);

DROP TABLE IF EXISTS t_zhxmmx;
CREATE TABLE t_zhxmmx (
  zhbm INT NOT NULL,
  xmbm INT NOT NULL,
  PRIMARY KEY (zhbm, xmbm)
);

DROP TABLE IF EXISTS ts_dd;
CREATE TABLE ts_dd (
  ddbm INT NOT NULL,
  cjfw SMALLINT NULL DEFAULT 0,
  zcyy SMALLINT NULL DEFAULT 0,
  PRIMARY KEY (ddbm)
);
-- END entity tables

-- IllnessSort: named only by the given SQL
DROP TABLE IF EXISTS IllnessSort;
CREATE TABLE IllnessSort (
  ID INT NOT NULL,
  Name TEXT NULL,
  PRIMARY KEY (ID)
);

-- Explain: named only by the given SQL
DROP TABLE IF EXISTS `Explain`;
CREATE TABLE `Explain` (
  name VARCHAR(100) NOT NULL,
  Description TEXT NULL,
  PRIMARY KEY (name)
);

DELIMITER //
DROP PROCEDURE IF EXISTS tj_tjjddc//
-- The group's findings for a customer: each examinee of the customer's contracts with the
-- findings of each department, in barcode and department order.
CREATE PROCEDURE tj_tjjddc(IN khbm VARCHAR(50))
BEGIN
  SELECT g.htbm, g.tm, g.xm, g.xb, g.nl, g.tjrq, k.ksmc, j.zdjg
  FROM t_ttgzb g INNER JOIN t_ht h ON g.htbm = h.htbm
       INNER JOIN t_tjjd j ON j.tm = g.tm INNER JOIN t_ks k ON k.ksbm = j.ksbm
  WHERE h.khbm = khbm
  ORDER BY g.tm, k.xssx;
END//
DELIMITER ;
