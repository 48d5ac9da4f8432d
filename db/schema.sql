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

DROP TABLE IF EXISTS jy_bmzd_b;
CREATE TABLE jy_bmzd_b (
  yqbh VARCHAR(100) NOT NULL,
  jybm VARCHAR(100) NOT NULL,
  bz TEXT NULL,
  bb TEXT NULL,
  PRIMARY KEY (yqbh, jybm)
);

DROP TABLE IF EXISTS jy_ltnr;
CREATE TABLE jy_ltnr (
  id BIGINT NOT NULL,
  ltz TEXT NULL,
  isnew INT NULL DEFAULT 0,
  unit TEXT NULL,
  tm INT NULL DEFAULT 0,
  jyrq DATETIME NULL,
  ksys INT NULL DEFAULT 0,
  PRIMARY KEY (id)
);

DROP TABLE IF EXISTS jy_sqd;
CREATE TABLE jy_sqd (
  jytm VARCHAR(100) NOT NULL,
  tm INT NULL DEFAULT 0,
  cxsj DATETIME NULL,
  cxyy TEXT NULL,
  state INT NULL DEFAULT 0,
  PRIMARY KEY (jytm)
);

DROP TABLE IF EXISTS jy_sqd_jg;
CREATE TABLE jy_sqd_jg (
  id INT NOT NULL,
  sqdh TEXT NULL,
  xmmc TEXT NULL,
  time DATETIME NULL,
  jyid INT NULL DEFAULT 0,
  jybmmx TEXT NULL,
  restul TINYINT(1) NULL DEFAULT 0,
  fxxx TEXT NULL,
  bz TEXT NULL,
  cksx TEXT NULL,
  ckxx TEXT NULL,
  jyxm TEXT NULL,
  yxsj DATETIME NULL,
  jgsx INT NULL DEFAULT 0,
  result TEXT NULL,
  dw TEXT NULL,
  djxm INT NULL DEFAULT 0,
  jcxm INT NULL DEFAULT 0,
  wcxm INT NULL DEFAULT 0,
  gjqx INT NULL DEFAULT 0,
  jytm TEXT NULL,
  jcyc TEXT NULL,
  PRIMARY KEY (id)
);

DROP TABLE IF EXISTS jy_sqd_mx;
CREATE TABLE jy_sqd_mx (
  jytm VARCHAR(100) NOT NULL,
  zhxmbm INT NOT NULL,
  zhxmmc TEXT NULL,
  fxxx TEXT NULL,
  bz TEXT NULL,
  PRIMARY KEY (jytm, zhxmbm)
);

DROP TABLE IF EXISTS jy_yhxx;
CREATE TABLE jy_yhxx (
  yqbh VARCHAR(100) NOT NULL,
  jyrq DATETIME NOT NULL,
  bbh INT NOT NULL,
  jytm TEXT NULL,
  tm INT NULL DEFAULT 0,
  xm TEXT NULL,
  xb TEXT NULL,
  state TINYINT UNSIGNED NULL DEFAULT 0,
  shyy TEXT NULL,
  shsj DATETIME NULL,
  brlb TEXT NULL,
  jcyc TEXT NULL,
  PRIMARY KEY (yqbh, jyrq, bbh)
);

DROP TABLE IF EXISTS jy_yiqi;
CREATE TABLE jy_yiqi (
  yq VARCHAR(100) NOT NULL,
  yqlb INT NULL DEFAULT 0,
  yqmc TEXT NULL,
  yqxh TEXT NULL,
  dnname TEXT NULL,
  azrq DATETIME NULL,
  zhuxiao INT NULL DEFAULT 0,
  PRIMARY KEY (yq)
);

DROP TABLE IF EXISTS jy_yiqi_xm;
CREATE TABLE jy_yiqi_xm (
  id INT NOT NULL AUTO_INCREMENT,
  yq TEXT NULL,
  tdh TEXT NULL,
  xmdm TEXT NULL,
  xmmc TEXT NULL,
  cksx TEXT NULL,
  ckxx TEXT NULL,
  cksx1 TEXT NULL,
  ckxx1 TEXT NULL,
  dw TEXT NULL,
  dyckz TEXT NULL,
  dysx INT NULL DEFAULT 0,
  PRIMARY KEY (id)
);

DROP TABLE IF EXISTS jy_yiqi_xm_calc;
CREATE TABLE jy_yiqi_xm_calc (
  yq VARCHAR(100) NOT NULL,
  jsxm VARCHAR(100) NOT NULL,
  jsgs TEXT NULL,
  xmmc TEXT NULL,
  cksx TEXT NULL,
  ckxx TEXT NULL,
  cksx1 TEXT NULL,
  ckxx1 TEXT NULL,
  dw TEXT NULL,
  dyckz TEXT NULL,
  dysx INT NULL DEFAULT 0,
  PRIMARY KEY (yq, jsxm)
);

DROP TABLE IF EXISTS jy_yssj;
CREATE TABLE jy_yssj (
  yqbh VARCHAR(100) NOT NULL,
  jyrq DATETIME NOT NULL,
  bbh INT NOT NULL,
  xmbm VARCHAR(100) NOT NULL,
  id INT NULL DEFAULT 0,
  tdh TEXT NULL,
  czk TEXT NULL,
  jg TEXT NULL,
  jssj DATETIME NULL,
  bz TEXT NULL,
  bb TEXT NULL,
  isfail INT NULL DEFAULT 0,
  jyys TEXT NULL,
  jysj DATETIME NULL,
  yys TEXT NULL,
  yssj DATETIME NULL,
  cksx TEXT NULL,
  ckxx TEXT NULL,
  numjg DOUBLE NULL DEFAULT 0,
  jytm TEXT NULL,
  xmmc TEXT NULL,
  bldw TEXT NULL,
  yydm SMALLINT NULL DEFAULT 0,
  bgqbz TEXT NULL,
  tm TEXT NULL,
  PRIMARY KEY (yqbh, jyrq, bbh, xmbm)
);

DROP TABLE IF EXISTS lis_jydl;
CREATE TABLE lis_jydl (
  lisdl INT NOT NULL,
  PRIMARY KEY (lisdl)
);

DROP TABLE IF EXISTS QC_DELObject;
CREATE TABLE QC_DELObject (
  QCOID INT NOT NULL,
  yqbh TEXT NULL,
  qybj INT NULL DEFAULT 0,
  pch TEXT NULL,
  sccj TEXT NULL,
  ndName TEXT NULL,
  jyff TEXT NULL,
  hxsj TEXT NULL,
  bz TEXT NULL,
  strrq DATETIME NULL,
  endrq DATETIME NULL,
  delrq DATETIME NULL,
  delczy TEXT NULL,
  PRIMARY KEY (QCOID)
);

DROP TABLE IF EXISTS QC_Items;
CREATE TABLE QC_Items (
  xmbm INT NOT NULL,
  yqbh TEXT NULL,
  QCOID INT NULL DEFAULT 0,
  xmmc TEXT NULL,
  ywmc TEXT NULL,
  qybj INT NULL DEFAULT 0,
  bzVar TEXT NULL,
  sdVar TEXT NULL,
  jsbzVar TEXT NULL,
  jssdVar TEXT NULL,
  PRIMARY KEY (xmbm)
);

DROP TABLE IF EXISTS QC_Object;
CREATE TABLE QC_Object (
  QCOID INT NOT NULL,
  yqbh TEXT NULL,
  qybj INT NULL DEFAULT 0,
  pch TEXT NULL,
  sccj TEXT NULL,
  ndName TEXT NULL,
  jyff TEXT NULL,
  hxsj TEXT NULL,
  bz TEXT NULL,
  strrq DATETIME NULL,
  endrq DATETIME NULL,
  PRIMARY KEY (QCOID)
);

DROP TABLE IF EXISTS QC_Value;
CREATE TABLE QC_Value (
  id INT NOT NULL,
  xmbm INT NULL DEFAULT 0,
  DataValue TEXT NULL,
  TimeValue TEXT NULL,
  QCOID INT NULL DEFAULT 0,
  yqbh TEXT NULL,
  jg TEXT NULL,
  ndName TEXT NULL,
  bzVar TEXT NULL,
  sdVar TEXT NULL,
  jsbzVar DOUBLE NULL DEFAULT 0,
  jssdVar DOUBLE NULL DEFAULT 0,
  QCRID INT NULL DEFAULT 0,
  SD DOUBLE NULL DEFAULT 0,
  PRIMARY KEY (id)
);

DROP TABLE IF EXISTS t_czygl;
CREATE TABLE t_czygl (
  czym VARCHAR(100) NOT NULL,
  ygbm TEXT NULL,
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
  image LONGBLOB NULL,
  tjrq DATETIME NULL,
  PRIMARY KEY (tm)
);

DROP TABLE IF EXISTS t_jcxm;
CREATE TABLE t_jcxm (
  jcxmbm INT NOT NULL,
  lis TEXT NULL,
  jcxmmc TEXT NULL,
  PRIMARY KEY (jcxmbm)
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
  st TEXT NULL,
  sqxm TEXT NULL,
  jg TEXT NULL,
  scsj DATETIME NULL,
  brlb TEXT NULL,
  checkpoint TEXT NULL,
  isling TEXT NULL,
  jiapian TEXT NULL,
  jzks INT NULL DEFAULT 0,
  unit TEXT NULL,
  bbbh TEXT NULL,
  xb TEXT NULL,
  xm TEXT NULL,
  yzztlx TEXT NULL,
  ksmc TEXT NULL,
  ksbm INT NULL DEFAULT 0,
  yjtj TEXT NULL,
  jyrq DATETIME NULL,
  zxks INT NULL DEFAULT 0,
  jyzf INT NULL DEFAULT 0,
  jytm TEXT NULL,
  ptm TEXT NULL,
  yqbh TEXT NULL,
  bbh INT NULL DEFAULT 0,
  xmdm TEXT NULL,
  shysgh TEXT NULL,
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
  jyrq DATETIME NULL,
  jybmbb TEXT NULL,
  unit TEXT NULL,
  jcxm TEXT NULL,
  scsj DATETIME NULL,
  brlb TEXT NULL,
  checkpoint TEXT NULL,
  isling TEXT NULL,
  jiapian TEXT NULL,
  jzks INT NULL DEFAULT 0,
  xb TEXT NULL,
  xm TEXT NULL,
  yzlx TEXT NULL,
  ks TEXT NULL,
  yjtj TEXT NULL,
  zxks INT NULL DEFAULT 0,
  ksys TEXT NULL,
  shrq DATETIME NULL,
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
  image LONGBLOB NULL,
  tjrq DATETIME NULL,
  PRIMARY KEY (tm)
);

DROP TABLE IF EXISTS t_ygzd;
CREATE TABLE t_ygzd (
  bm VARCHAR(100) NOT NULL,
  xm TEXT NULL,
  PRIMARY KEY (bm)
);

DROP TABLE IF EXISTS t_zhxm;
CREATE TABLE t_zhxm (
  zhbm INT NOT NULL,
  zhmc TEXT NULL,
  ksbm INT NULL DEFAULT 0,
  PRIMARY KEY (zhbm)
);

DROP TABLE IF EXISTS t_zhxmmx;
CREATE TABLE t_zhxmmx (
  zhbm INT NOT NULL,
  xmbm INT NOT NULL,
  PRIMARY KEY (zhbm, xmbm)
);

DROP TABLE IF EXISTS xmhz;
CREATE TABLE xmhz (
  jcxmbm VARCHAR(100) NOT NULL,
  yqbh VARCHAR(100) NOT NULL,
  yydm SMALLINT NOT NULL,
  lyhzs INT NULL DEFAULT 0,
  bcz INT NULL DEFAULT 0,
  lyzs TEXT NULL,
  bgqbz TEXT NULL,
  PRIMARY KEY (jcxmbm, yqbh, yydm)
);
-- END entity tables
