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

DROP TABLE IF EXISTS t_czygl;
CREATE TABLE t_czygl (
  czym VARCHAR(100) NOT NULL,
  ygbm SMALLINT NULL DEFAULT 0,
  PRIMARY KEY (czym)
);

DROP TABLE IF EXISTS T_drxpjl;
CREATE TABLE T_drxpjl (
  tm INT NULL DEFAULT 0,
  rq DATETIME NULL,
  sfjx SMALLINT NULL DEFAULT 0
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
  sex2 TEXT NULL,
  tjrq DATETIME NULL,
  dyrq DATETIME NULL,
  dysj TEXT NULL,
  tmztz SMALLINT NULL DEFAULT 0,
  fddm SMALLINT NULL DEFAULT 0,
  sfzh TEXT NULL,
  dz TEXT NULL,
  djczy TEXT NULL,
  xiaoshou TEXT NULL,
  doctor TEXT NULL,
  zjm TEXT NULL,
  dcrq DATETIME NULL,
  bz TEXT NULL,
  khlx INT NULL DEFAULT 0,
  tcbm SMALLINT NULL DEFAULT 0,
  hfbz INT NULL DEFAULT 0,
  hyzk SMALLINT NULL DEFAULT 0,
  dxtj INT NULL DEFAULT 0,
  PRIMARY KEY (tm)
);

DROP TABLE IF EXISTS t_ht;
CREATE TABLE t_ht (
  htbm INT NOT NULL,
  khbm INT NULL DEFAULT 0,
  ywdbdm TEXT NULL,
  htqsrq DATETIME NULL,
  htjzrq DATETIME NULL,
  nd TEXT NULL,
  htbj TEXT NULL,
  yjtjrs INT NULL DEFAULT 0,
  fddm SMALLINT NULL DEFAULT 0,
  PRIMARY KEY (htbm)
);

DROP TABLE IF EXISTS t_htfzb;
CREATE TABLE t_htfzb (
  htfzbm INT NOT NULL,
  htbm INT NULL DEFAULT 0,
  htfzmc TEXT NULL,
  fzjg DECIMAL(18,4) NULL DEFAULT 0,
  ssjg DECIMAL(18,4) NULL DEFAULT 0,
  fzzl INT NULL DEFAULT 0,
  gzfbj INT NULL DEFAULT 0,
  jxgzfbj INT NULL DEFAULT 0,
  tcbm SMALLINT NULL DEFAULT 0,
  PRIMARY KEY (htfzbm)
);

DROP TABLE IF EXISTS t_htxmb;
CREATE TABLE t_htxmb (
  htfzbm INT NOT NULL,
  zhbm INT NOT NULL,
  PRIMARY KEY (htfzbm, zhbm)
);

DROP TABLE IF EXISTS t_hyb;
CREATE TABLE t_hyb (
  hyh INT NOT NULL,
  sfz TEXT NULL,
  PRIMARY KEY (hyh)
);

DROP TABLE IF EXISTS t_jjxb;
CREATE TABLE t_jjxb (
  tm INT NULL DEFAULT 0,
  zhbm INT NULL DEFAULT 0
);

DROP TABLE IF EXISTS t_kh;
CREATE TABLE t_kh (
  khbm INT NOT NULL,
  zjm TEXT NULL,
  khmc TEXT NULL,
  khgddh TEXT NULL,
  khlxr TEXT NULL,
  khdz TEXT NULL,
  PRIMARY KEY (khbm)
);

DROP TABLE IF EXISTS t_ks;
CREATE TABLE t_ks (
  ksbm INT NOT NULL,
  ksmc TEXT NULL,
  PRIMARY KEY (ksbm)
);

DROP TABLE IF EXISTS t_sfmxb;
CREATE TABLE t_sfmxb (
  tm INT NULL DEFAULT 0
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
  czy TEXT NULL,
  PRIMARY KEY (tm, zhbm)
);

DROP TABLE IF EXISTS t_tfb;
CREATE TABLE t_tfb (
  tm INT NULL DEFAULT 0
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
  sex2 TEXT NULL,
  tjrq DATETIME NULL,
  tmztz SMALLINT NULL DEFAULT 0,
  tmztz2 TEXT NULL,
  ygh TEXT NULL,
  ssbm TEXT NULL,
  bz TEXT NULL,
  zjm TEXT NULL,
  dyrq DATETIME NULL,
  dysj TEXT NULL,
  dcrq DATETIME NULL,
  djczy TEXT NULL,
  beizhu TEXT NULL,
  khlx INT NULL DEFAULT 0,
  htbm INT NULL DEFAULT 0,
  htfzbm INT NULL DEFAULT 0,
  sfzh TEXT NULL,
  tjzje DECIMAL(18,4) NULL DEFAULT 0,
  xh INT NULL DEFAULT 0,
  fddm SMALLINT NULL DEFAULT 0,
  hyzk SMALLINT NULL DEFAULT 0,
  hyzk2 TEXT NULL,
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
  jclb INT NULL DEFAULT 0,
  yzbm TEXT NULL,
  PRIMARY KEY (zhbm)
);
-- END entity tables

-- t_czrz: named only by the given SQL
DROP TABLE IF EXISTS t_czrz;
CREATE TABLE t_czrz (
  czy VARCHAR(100) NULL,
  czrq DATETIME NULL,
  czfs VARCHAR(100) NULL,
  tmztz INT NULL,
  tm INT NULL
);

-- t_delttgzb: named only by the given SQL
DROP TABLE IF EXISTS t_delttgzb;
CREATE TABLE t_delttgzb LIKE t_ttgzb;

-- t_delgrgzb: named only by the given SQL
DROP TABLE IF EXISTS t_delgrgzb;
CREATE TABLE t_delgrgzb LIKE t_grgzb;

-- t_deljjxb: named only by the given SQL
DROP TABLE IF EXISTS t_deljjxb;
CREATE TABLE t_deljjxb LIKE t_jjxb;

-- t_delsfmxb: named only by the given SQL
DROP TABLE IF EXISTS t_delsfmxb;
CREATE TABLE t_delsfmxb LIKE t_sfmxb;

-- t_deltfb: named only by the given SQL
DROP TABLE IF EXISTS t_deltfb;
CREATE TABLE t_deltfb LIKE t_tfb;

-- t_deltjjg: named only by the given SQL
DROP TABLE IF EXISTS t_deltjjg;
CREATE TABLE t_deltjjg LIKE t_tjjg;

-- t_deltjjd: named only by the given SQL
DROP TABLE IF EXISTS t_deltjjd;
CREATE TABLE t_deltjjd LIKE t_tjjd;

-- T_deldrxpjl: named only by the given SQL
DROP TABLE IF EXISTS T_deldrxpjl;
CREATE TABLE T_deldrxpjl LIKE T_drxpjl;
