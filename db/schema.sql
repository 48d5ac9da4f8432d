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
  hyzk SMALLINT NULL DEFAULT 0,
  sfzh TEXT NULL,
  dyrq DATETIME NULL,
  upflag SMALLINT NULL DEFAULT 0,
  fddm SMALLINT NULL DEFAULT 0,
  tjrq DATETIME NULL,
  tcbm SMALLINT NULL DEFAULT 0,
  tczl SMALLINT NULL DEFAULT 0,
  dz TEXT NULL,
  dxtj SMALLINT NULL DEFAULT 0,
  bz TEXT NULL,
  image TEXT NULL,
  tjzje INT NULL DEFAULT 0,
  czjjxbj SMALLINT NULL DEFAULT 0,
  jxqrzt SMALLINT NULL DEFAULT 0,
  PRIMARY KEY (tm)
);

DROP TABLE IF EXISTS t_ht;
CREATE TABLE t_ht (
  htbm INT NOT NULL,
  khbm INT NULL DEFAULT 0,
  fddm SMALLINT NULL DEFAULT 0,
  ywdbdm TEXT NULL,
  nd TEXT NULL,
  htbj TEXT NULL,
  htzt SMALLINT NULL DEFAULT 0,
  htjzrq DATETIME NULL,
  PRIMARY KEY (htbm)
);

DROP TABLE IF EXISTS t_htfzb;
CREATE TABLE t_htfzb (
  htfzbm INT NOT NULL,
  htbm INT NULL DEFAULT 0,
  htfzmc TEXT NULL,
  jxzl SMALLINT NULL DEFAULT 0,
  jxgzfbj SMALLINT NULL DEFAULT 0,
  gzfbj SMALLINT NULL DEFAULT 0,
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
  hybz SMALLINT NULL DEFAULT 0,
  xm TEXT NULL,
  xb SMALLINT NULL DEFAULT 0,
  nl SMALLINT NULL DEFAULT 0,
  hyzk SMALLINT NULL DEFAULT 0,
  csrq DATETIME NULL,
  dw TEXT NULL,
  mz TEXT NULL,
  xx SMALLINT NULL DEFAULT 0,
  zw TEXT NULL,
  txdz TEXT NULL,
  yb TEXT NULL,
  tel1 TEXT NULL,
  tel2 TEXT NULL,
  tel3 TEXT NULL,
  email TEXT NULL,
  yhjb SMALLINT NULL DEFAULT 0,
  bz TEXT NULL,
  upflag SMALLINT NULL DEFAULT 0,
  PRIMARY KEY (hyh)
);

DROP TABLE IF EXISTS t_hzfx;
CREATE TABLE t_hzfx (
  tm INT NOT NULL,
  zt SMALLINT NULL DEFAULT 0,
  shtg SMALLINT NULL DEFAULT 0,
  upflag SMALLINT NULL DEFAULT 0,
  PRIMARY KEY (tm)
);

DROP TABLE IF EXISTS t_jcxm;
CREATE TABLE t_jcxm (
  jcxmbm INT NOT NULL,
  ksbm INT NULL DEFAULT 0,
  PRIMARY KEY (jcxmbm)
);

DROP TABLE IF EXISTS t_jjxb;
CREATE TABLE t_jjxb (
  xh INT NOT NULL,
  tm INT NULL DEFAULT 0,
  zhbm INT NULL DEFAULT 0,
  jjx SMALLINT NULL DEFAULT 0,
  ysfbz SMALLINT NULL DEFAULT 0,
  jjxlx SMALLINT NULL DEFAULT 0,
  zl SMALLINT NULL DEFAULT 0,
  jjxje INT NULL DEFAULT 0,
  jglx SMALLINT NULL DEFAULT 0,
  czy TEXT NULL,
  fddm SMALLINT NULL DEFAULT 0,
  PRIMARY KEY (xh)
);

DROP TABLE IF EXISTS t_jxysjl;
CREATE TABLE t_jxysjl (
  tm INT NULL DEFAULT 0,
  zhbm INT NULL DEFAULT 0,
  ysbm TEXT NULL,
  upflag SMALLINT NULL DEFAULT 0,
  fddm SMALLINT NULL DEFAULT 0,
  rq DATETIME NULL,
  ywdb TEXT NULL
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
  fddm SMALLINT NULL DEFAULT 0,
  upflag TEXT NULL,
  zhuxiao SMALLINT NULL DEFAULT 0,
  xb SMALLINT NULL DEFAULT 0,
  hyzk SMALLINT NULL DEFAULT 0,
  PRIMARY KEY (tcbm)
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
  upflag SMALLINT NULL DEFAULT 0,
  ksbm INT NULL DEFAULT 0,
  fddm SMALLINT NULL DEFAULT 0,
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
  tmztz SMALLINT NULL DEFAULT 0,
  hyzk SMALLINT NULL DEFAULT 0,
  sfzh TEXT NULL,
  image TEXT NULL,
  ygh TEXT NULL,
  ssbm TEXT NULL,
  dyrq DATETIME NULL,
  upflag SMALLINT NULL DEFAULT 0,
  fddm SMALLINT NULL DEFAULT 0,
  tjrq DATETIME NULL,
  htfzbm INT NULL DEFAULT 0,
  htbm INT NULL DEFAULT 0,
  djczy TEXT NULL,
  bz TEXT NULL,
  tjjb SMALLINT NULL DEFAULT 0,
  xh INT NULL DEFAULT 0,
  dybz SMALLINT NULL DEFAULT 0,
  cs SMALLINT NULL DEFAULT 0,
  tjzje INT NULL DEFAULT 0,
  czjjxbj SMALLINT NULL DEFAULT 0,
  PRIMARY KEY (tm)
);

DROP TABLE IF EXISTS t_ygzd;
CREATE TABLE t_ygzd (
  zhuxiao SMALLINT NULL DEFAULT 0,
  yydm SMALLINT NULL DEFAULT 0
);

DROP TABLE IF EXISTS t_zhxm;
CREATE TABLE t_zhxm (
  zhbm INT NOT NULL,
  zhmc TEXT NULL,
  jclb SMALLINT NULL DEFAULT 0,
  xssx INT NULL DEFAULT 0,
  jg_v DECIMAL(18,4) NULL DEFAULT 0,
  ksbm INT NULL DEFAULT 0,
  xb SMALLINT NULL DEFAULT 0,
  hyzk SMALLINT NULL DEFAULT 0,
  PRIMARY KEY (zhbm)
);

DROP TABLE IF EXISTS t_zhxmmx;
CREATE TABLE t_zhxmmx (
  zhbm INT NOT NULL,
  xmbm INT NOT NULL,
  PRIMARY KEY (zhbm, xmbm)
);
-- END entity tables

-- t_jjdtx: named only by the given SQL
DROP TABLE IF EXISTS t_jjdtx;
CREATE TABLE t_jjdtx (
  tm INT NOT NULL
);

-- pd_yssj: named only by the given SQL (and the queue, PaiDuiJiaoHaoBLL): the examinee, one row a barcode
DROP TABLE IF EXISTS pd_yssj;
CREATE TABLE pd_yssj (
  qtxtid INT NOT NULL PRIMARY KEY,
  xm TEXT NULL,
  txm TEXT NULL
);

-- pd_rylb: named only by the given SQL (and the queue, PaiDuiJiaoHaoBLL): the department a barcode is queued for
DROP TABLE IF EXISTS pd_rylb;
CREATE TABLE pd_rylb (
  qtxtid INT NOT NULL PRIMARY KEY,
  xm TEXT NULL,
  txm TEXT NULL,
  ksbm INT NULL,
  pdsj DATETIME NULL
);
