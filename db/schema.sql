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

DROP TABLE IF EXISTS t_ccbg;
CREATE TABLE t_ccbg (
  tmh INT NOT NULL,
  ksbm INT NOT NULL,
  image_path VARCHAR(100) NOT NULL,
  PRIMARY KEY (tmh, ksbm, image_path)
);

DROP TABLE IF EXISTS t_czylrqx;
CREATE TABLE t_czylrqx (
  czy VARCHAR(100) NOT NULL,
  ksbm SMALLINT NOT NULL,
  PRIMARY KEY (czy, ksbm)
);

DROP TABLE IF EXISTS t_fq;
CREATE TABLE t_fq (
  tm INT NOT NULL,
  zhbm INT NOT NULL,
  czy TEXT NULL,
  fddm SMALLINT NULL DEFAULT 0,
  PRIMARY KEY (tm, zhbm)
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
  sex1 TEXT NULL,
  sex2 TEXT NULL,
  zjm TEXT NULL,
  tmztz SMALLINT NULL DEFAULT 0,
  tjrq DATETIME NULL,
  dyrq DATETIME NULL,
  tcbm SMALLINT NULL DEFAULT 0,
  PRIMARY KEY (tm)
);

DROP TABLE IF EXISTS t_ht;
CREATE TABLE t_ht (
  htbm INT NOT NULL,
  khbm INT NULL DEFAULT 0,
  PRIMARY KEY (htbm)
);

DROP TABLE IF EXISTS t_jcxm;
CREATE TABLE t_jcxm (
  jcxmbm INT NOT NULL,
  jcxmmc TEXT NULL,
  zcjg TEXT NULL,
  dw TEXT NULL,
  cksx DOUBLE NULL DEFAULT 0,
  ckxx DOUBLE NULL DEFAULT 0,
  cksx1 DOUBLE NULL DEFAULT 0,
  ckxx1 DOUBLE NULL DEFAULT 0,
  xssx INT NULL DEFAULT 0,
  PRIMARY KEY (jcxmbm)
);

DROP TABLE IF EXISTS t_jglr;
CREATE TABLE t_jglr (
  jcbm INT NULL DEFAULT 0,
  dw TEXT NULL,
  xmmc TEXT NULL,
  flag INT NULL DEFAULT 0,
  zhbm INT NULL DEFAULT 0,
  zcjg TEXT NULL,
  defzcjg TEXT NULL,
  cksx TEXT NULL,
  ckxx TEXT NULL,
  ksbm INT NULL DEFAULT 0
);

DROP TABLE IF EXISTS t_kh;
CREATE TABLE t_kh (
  khbm INT NOT NULL,
  khmc TEXT NULL,
  PRIMARY KEY (khbm)
);

DROP TABLE IF EXISTS t_ks;
CREATE TABLE t_ks (
  ksbm INT NOT NULL,
  ksmc TEXT NULL,
  lx INT NULL DEFAULT 0,
  kszdjg TEXT NULL,
  xssx INT NULL DEFAULT 0,
  PRIMARY KEY (ksbm)
);

DROP TABLE IF EXISTS t_tc;
CREATE TABLE t_tc (
  tcbm SMALLINT NOT NULL,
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
  v_ztz TEXT NULL,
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
  sex1 TEXT NULL,
  sex2 TEXT NULL,
  zjm TEXT NULL,
  tmztz SMALLINT NULL DEFAULT 0,
  tjrq DATETIME NULL,
  dyrq DATETIME NULL,
  htbm INT NULL DEFAULT 0,
  PRIMARY KEY (tm)
);

DROP TABLE IF EXISTS t_zhxm;
CREATE TABLE t_zhxm (
  zhbm INT NOT NULL,
  zhmc TEXT NULL,
  xssx INT NULL DEFAULT 0,
  ksbm INT NULL DEFAULT 0,
  wsbj SMALLINT NULL DEFAULT 0,
  PRIMARY KEY (zhbm)
);

DROP TABLE IF EXISTS t_zhxmmx;
CREATE TABLE t_zhxmmx (
  zhbm INT NOT NULL,
  xmbm INT NOT NULL,
  PRIMARY KEY (zhbm, xmbm)
);
-- END entity tables

-- t_deltjjg: named only by the given SQL
DROP TABLE IF EXISTS t_deltjjg;
CREATE TABLE t_deltjjg LIKE t_tjjg;

-- t_deltjjd: named only by the given SQL
DROP TABLE IF EXISTS t_deltjjd;
CREATE TABLE t_deltjjd LIKE t_tjjd;
