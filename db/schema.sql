-- The health-check centre's database on MariaDB: one table an entity (columns as the entity's
-- members), the tables that only the services' SQL names, and the stored procedures the code calls.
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

DROP TABLE IF EXISTS czyrole;
CREATE TABLE czyrole (
  czyid VARCHAR(100) NOT NULL,
  roleid INT NOT NULL,
  PRIMARY KEY (czyid, roleid)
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
  id BIGINT NOT NULL AUTO_INCREMENT,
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
  tm INT NULL DEFAULT 0,
  jytm VARCHAR(100) NOT NULL,
  lrrq DATETIME NULL,
  bc SMALLINT NULL DEFAULT 0,
  color TEXT NULL,
  type SMALLINT NULL DEFAULT 0,
  zf SMALLINT NULL DEFAULT 0,
  cxsj DATETIME NULL,
  cxyy TEXT NULL,
  state INT NULL DEFAULT 0,
  PRIMARY KEY (jytm)
);

DROP TABLE IF EXISTS jy_sqd_jg;
CREATE TABLE jy_sqd_jg (
  id INT NULL DEFAULT 0,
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
  jcyc TEXT NULL
);

DROP TABLE IF EXISTS jy_sqd_mx;
CREATE TABLE jy_sqd_mx (
  jytm TEXT NULL,
  zhxmbm INT NULL DEFAULT 0,
  zhxmmc TEXT NULL,
  tm INT NULL DEFAULT 0,
  fxxx TEXT NULL,
  bz TEXT NULL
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

DROP TABLE IF EXISTS Lis_SampleConfig;
CREATE TABLE Lis_SampleConfig (
  color VARCHAR(100) NOT NULL,
  SampleName TEXT NULL,
  PRIMARY KEY (color)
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

DROP TABLE IF EXISTS t_bqbd;
CREATE TABLE t_bqbd (
  tm INT NOT NULL,
  bqrq DATETIME NULL,
  czzbm INT NULL DEFAULT 0,
  dyyb INT NULL DEFAULT 0,
  hth TEXT NULL,
  jl INT NULL DEFAULT 0,
  wc INT NULL DEFAULT 0,
  zhbm INT NULL DEFAULT 0,
  zt INT NULL DEFAULT 0,
  PRIMARY KEY (tm)
);

DROP TABLE IF EXISTS t_bwwh;
CREATE TABLE t_bwwh (
  jcxm INT NOT NULL,
  xssx INT NOT NULL,
  PRIMARY KEY (jcxm, xssx)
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
  czymm TEXT NULL,
  zhuxiao INT NULL DEFAULT 0,
  image LONGBLOB NULL,
  image1 LONGBLOB NULL,
  PRIMARY KEY (czym)
);

DROP TABLE IF EXISTS t_czylrqx;
CREATE TABLE t_czylrqx (
  czy VARCHAR(100) NOT NULL,
  ksbm SMALLINT NOT NULL,
  PRIMARY KEY (czy, ksbm)
);

DROP TABLE IF EXISTS T_drxpjl;
CREATE TABLE T_drxpjl (
  xh INT NOT NULL,
  tm INT NULL DEFAULT 0,
  hyh TEXT NULL,
  xm TEXT NULL,
  sfczy TEXT NULL,
  dw TEXT NULL,
  age TEXT NULL,
  tcorfzname TEXT NULL,
  jzmoney TEXT NULL,
  shouldpay TEXT NULL,
  pay TEXT NULL,
  nomoney TEXT NULL,
  jzcard TEXT NULL,
  bank TEXT NULL,
  checkpaper TEXT NULL,
  tccard TEXT NULL,
  shouka TEXT NULL,
  cash TEXT NULL,
  sex TEXT NULL,
  sftf SMALLINT NULL DEFAULT 0,
  sfjx SMALLINT NULL DEFAULT 0,
  rq DATETIME NULL,
  paper INT NULL DEFAULT 0,
  PRIMARY KEY (xh)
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
  tmztz SMALLINT NULL DEFAULT 0,
  upflag SMALLINT NULL DEFAULT 0,
  tjrq DATETIME NULL,
  tjzje INT NULL DEFAULT 0,
  xiaoshou TEXT NULL,
  doctor TEXT NULL,
  bz TEXT NULL,
  tcbm SMALLINT NULL DEFAULT 0,
  tczl SMALLINT NULL DEFAULT 0,
  hyzk SMALLINT NULL DEFAULT 0,
  sfzh TEXT NULL,
  fddm SMALLINT NULL DEFAULT 0,
  jxqrzt SMALLINT NULL DEFAULT 0,
  sex1 TEXT NULL,
  sex2 TEXT NULL,
  zjm TEXT NULL,
  dyrq DATETIME NULL,
  dz TEXT NULL,
  dxtj SMALLINT NULL DEFAULT 0,
  image TEXT NULL,
  czjjxbj SMALLINT NULL DEFAULT 0,
  dysj TEXT NULL,
  djczy TEXT NULL,
  dcrq DATETIME NULL,
  khlx INT NULL DEFAULT 0,
  hfbz INT NULL DEFAULT 0,
  printczy TEXT NULL,
  PRIMARY KEY (tm)
);

DROP TABLE IF EXISTS t_gzb;
CREATE TABLE t_gzb (
  tm INT NOT NULL,
  wc INT NULL DEFAULT 0,
  PRIMARY KEY (tm)
);

DROP TABLE IF EXISTS t_ht;
CREATE TABLE t_ht (
  htbm INT NOT NULL,
  khbm INT NULL DEFAULT 0,
  ywdbdm TEXT NULL,
  nd INT NULL DEFAULT 0,
  htbj TEXT NULL,
  yjtjrs INT NULL DEFAULT 0,
  htqsrq DATETIME NULL,
  htjzrq DATETIME NULL,
  khhtlxr TEXT NULL,
  khlxrdh TEXT NULL,
  htzt SMALLINT NULL DEFAULT 0,
  fddm SMALLINT NULL DEFAULT 0,
  PRIMARY KEY (htbm)
);

DROP TABLE IF EXISTS t_htfzb;
CREATE TABLE t_htfzb (
  htfzbm INT NOT NULL,
  htfzmc TEXT NULL,
  fzzl INT NULL DEFAULT 0,
  htbm INT NULL DEFAULT 0,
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
  czy TEXT NULL,
  fx TEXT NULL,
  fddm SMALLINT NULL DEFAULT 0,
  PRIMARY KEY (tm)
);

DROP TABLE IF EXISTS t_jbk;
CREATE TABLE t_jbk (
  jbbm INT NOT NULL,
  ksbm INT NULL DEFAULT 0,
  jbmc TEXT NULL,
  zjm TEXT NULL,
  txnr TEXT NULL,
  PRIMARY KEY (jbbm)
);

DROP TABLE IF EXISTS t_jbtj;
CREATE TABLE t_jbtj (
  tm INT NULL DEFAULT 0,
  jbbm INT NULL DEFAULT 0,
  upflag INT NULL DEFAULT 0,
  fddm SMALLINT NULL DEFAULT 0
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
  zcjg TEXT NULL,
  dw TEXT NULL,
  cksx DOUBLE NULL DEFAULT 0,
  ckxx DOUBLE NULL DEFAULT 0,
  cksx1 DOUBLE NULL DEFAULT 0,
  ckxx1 DOUBLE NULL DEFAULT 0,
  xssx INT NULL DEFAULT 0,
  ksbm INT NULL DEFAULT 0,
  zhuxiao SMALLINT NULL DEFAULT 0,
  lis TEXT NULL,
  lx INT NULL DEFAULT 0,
  xb SMALLINT NULL DEFAULT 0,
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

DROP TABLE IF EXISTS t_jgwh;
CREATE TABLE t_jgwh (
  zdxh INT NOT NULL,
  xssx INT NOT NULL,
  jcjg TEXT NULL,
  PRIMARY KEY (zdxh, xssx)
);

DROP TABLE IF EXISTS t_jjxb;
CREATE TABLE t_jjxb (
  tm INT NULL DEFAULT 0,
  zhbm INT NULL DEFAULT 0,
  ysfbz SMALLINT NULL DEFAULT 0,
  zl INT NULL DEFAULT 0,
  jjx SMALLINT NULL DEFAULT 0,
  jjxlx SMALLINT NULL DEFAULT 0,
  jjxje INT NULL DEFAULT 0,
  upflag SMALLINT NULL DEFAULT 0,
  xh INT NOT NULL,
  jglx SMALLINT NULL DEFAULT 0,
  czy TEXT NULL,
  fddm SMALLINT NULL DEFAULT 0,
  PRIMARY KEY (xh)
);

DROP TABLE IF EXISTS t_jxysjl;
CREATE TABLE t_jxysjl (
  tm INT NULL DEFAULT 0,
  zhbm INT NULL DEFAULT 0,
  ysbm SMALLINT NULL DEFAULT 0,
  ywdb TEXT NULL,
  upflag SMALLINT NULL DEFAULT 0,
  fddm SMALLINT NULL DEFAULT 0,
  rq DATETIME NULL
);

DROP TABLE IF EXISTS t_jyms;
CREATE TABLE t_jyms (
  ksbm SMALLINT NOT NULL,
  zyzd VARCHAR(100) NOT NULL,
  zjm TEXT NULL,
  jcjy TEXT NULL,
  PRIMARY KEY (ksbm, zyzd)
);

DROP TABLE IF EXISTS t_kh;
CREATE TABLE t_kh (
  khbm INT NOT NULL,
  khmc TEXT NULL,
  khdz TEXT NULL,
  khgddh TEXT NULL,
  khyb TEXT NULL,
  khlxr TEXT NULL,
  fddm SMALLINT NULL DEFAULT 0,
  zjm TEXT NULL,
  PRIMARY KEY (khbm)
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
  bgbt TEXT NULL,
  kszdjg TEXT NULL,
  xssx INT NULL DEFAULT 0,
  fxsx INT NULL DEFAULT 0,
  bglk TEXT NULL,
  zdmc TEXT NULL,
  PRIMARY KEY (ksbm)
);

DROP TABLE IF EXISTS t_ksjb;
CREATE TABLE t_ksjb (
  jbbm INT NOT NULL,
  PRIMARY KEY (jbbm)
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

DROP TABLE IF EXISTS t_sfmxb;
CREATE TABLE t_sfmxb (
  xh INT NOT NULL,
  fddm SMALLINT NULL DEFAULT 0,
  je DECIMAL(18,4) NULL DEFAULT 0,
  sffs SMALLINT NULL DEFAULT 0,
  czy TEXT NULL,
  tjrq DATETIME NULL,
  hslx SMALLINT NULL DEFAULT 0,
  hsname TEXT NULL,
  sffx SMALLINT NULL DEFAULT 0,
  tm INT NULL DEFAULT 0,
  PRIMARY KEY (xh)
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
  ksbm INT NULL DEFAULT 0,
  czy TEXT NULL,
  upflag SMALLINT NULL DEFAULT 0,
  fddm SMALLINT NULL DEFAULT 0,
  jg TEXT NULL,
  zhjg INT NULL DEFAULT 0,
  v_ztz TEXT NULL,
  st TEXT NULL,
  sqxm TEXT NULL,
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

DROP TABLE IF EXISTS t_tfb;
CREATE TABLE t_tfb (
  xh INT NOT NULL,
  tm INT NULL DEFAULT 0,
  zhbm INT NULL DEFAULT 0,
  tfje INT NULL DEFAULT 0,
  czy TEXT NULL,
  tjrq DATETIME NULL,
  PRIMARY KEY (xh)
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
  tmztz SMALLINT NULL DEFAULT 0,
  upflag SMALLINT NULL DEFAULT 0,
  tjzje INT NULL DEFAULT 0,
  bz TEXT NULL,
  htfzbm INT NULL DEFAULT 0,
  htbm INT NULL DEFAULT 0,
  hyzk SMALLINT NULL DEFAULT 0,
  tjrq DATETIME NULL,
  sfzh TEXT NULL,
  sex1 TEXT NULL,
  sex2 TEXT NULL,
  zjm TEXT NULL,
  dyrq DATETIME NULL,
  image TEXT NULL,
  ygh TEXT NULL,
  ssbm TEXT NULL,
  fddm SMALLINT NULL DEFAULT 0,
  djczy TEXT NULL,
  tjjb SMALLINT NULL DEFAULT 0,
  xh INT NULL DEFAULT 0,
  dybz SMALLINT NULL DEFAULT 0,
  cs SMALLINT NULL DEFAULT 0,
  czjjxbj SMALLINT NULL DEFAULT 0,
  tmztz2 TEXT NULL,
  dysj TEXT NULL,
  dcrq DATETIME NULL,
  beizhu TEXT NULL,
  khlx INT NULL DEFAULT 0,
  hyzk2 TEXT NULL,
  printczy TEXT NULL,
  PRIMARY KEY (tm)
);

DROP TABLE IF EXISTS t_ttsfjl;
CREATE TABLE t_ttsfjl (
  xh INT NOT NULL AUTO_INCREMENT,
  htbm INT NULL DEFAULT 0,
  PRIMARY KEY (xh)
);

DROP TABLE IF EXISTS t_ygzd;
CREATE TABLE t_ygzd (
  bm SMALLINT NOT NULL,
  xm TEXT NULL,
  zhuxiao SMALLINT NULL DEFAULT 0,
  yydm SMALLINT NULL DEFAULT 0,
  zjm TEXT NULL,
  ssks INT NULL DEFAULT 0,
  PRIMARY KEY (bm)
);

DROP TABLE IF EXISTS t_zdyxsf;
CREATE TABLE t_zdyxsf (
  tm INT NOT NULL,
  ksmc VARCHAR(100) NOT NULL,
  jcxm VARCHAR(100) NOT NULL,
  tel TEXT NULL,
  sbys TEXT NULL,
  sbrq DATETIME NULL,
  PRIMARY KEY (tm, ksmc, jcxm)
);

DROP TABLE IF EXISTS t_zhxm;
CREATE TABLE t_zhxm (
  zhbm INT NOT NULL,
  zhmc TEXT NULL,
  jg INT NULL DEFAULT 0,
  ksbm INT NULL DEFAULT 0,
  jclb SMALLINT NULL DEFAULT 0,
  cqxm SMALLINT NULL DEFAULT 0,
  quyu TEXT NULL,
  wlks TEXT NULL,
  jydl SMALLINT NULL DEFAULT 0,
  dytmsl SMALLINT NULL DEFAULT 0,
  color TEXT NULL,
  wsbj SMALLINT NULL DEFAULT 0,
  xssx INT NULL DEFAULT 0,
  jg_v DECIMAL(18,4) NULL DEFAULT 0,
  xb SMALLINT NULL DEFAULT 0,
  hyzk SMALLINT NULL DEFAULT 0,
  yzbm TEXT NULL,
  fddm INT NULL DEFAULT 0,
  zhuxiao TEXT NULL,
  zjm TEXT NULL,
  mzjg_v DECIMAL(18,4) NULL DEFAULT 0,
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
  cjfw SMALLINT NULL DEFAULT 0,
  zcyy SMALLINT NULL DEFAULT 0,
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

-- ris_yyysq: the imaging system's request queue, written by RisAdapter.RisYyysqSave
DROP TABLE IF EXISTS ris_yyysq;
CREATE TABLE ris_yyysq (
  jytm VARCHAR(100) NOT NULL,
  sqlx INT NULL DEFAULT 0,
  zt INT NULL DEFAULT 0,
  info TEXT NULL,
  rq DATETIME NULL
);

-- t_deltjjg: named only by the services' SQL; an archive: the same columns, no key (an item may be given up again)
DROP TABLE IF EXISTS t_deltjjg;
CREATE TABLE t_deltjjg LIKE t_tjjg;
ALTER TABLE t_deltjjg DROP PRIMARY KEY;

-- t_deltjjd: named only by the services' SQL; an archive: the same columns, no key (an item may be given up again)
DROP TABLE IF EXISTS t_deltjjd;
CREATE TABLE t_deltjjd LIKE t_tjjd;
ALTER TABLE t_deltjjd DROP PRIMARY KEY;

-- t_jjdtx: named only by the services' SQL
DROP TABLE IF EXISTS t_jjdtx;
CREATE TABLE t_jjdtx (
  tm INT NOT NULL
);

-- pd_yssj: named only by the services' SQL (the queue, PaiDuiJiaoHaoBLL, fills it): the examinee, one row a barcode
DROP TABLE IF EXISTS pd_yssj;
CREATE TABLE pd_yssj (
  qtxtid INT NOT NULL PRIMARY KEY,
  xm TEXT NULL,
  txm TEXT NULL
);

-- pd_rylb: named only by the services' SQL (the queue, PaiDuiJiaoHaoBLL, fills it): the department a barcode is queued for
DROP TABLE IF EXISTS pd_rylb;
CREATE TABLE pd_rylb (
  qtxtid INT NOT NULL PRIMARY KEY,
  xm TEXT NULL,
  txm TEXT NULL,
  ksbm INT NULL,
  pdsj DATETIME NULL
);

-- t_czrz: named only by the services' SQL
DROP TABLE IF EXISTS t_czrz;
CREATE TABLE t_czrz (
  czy VARCHAR(100) NULL,
  czrq DATETIME NULL,
  czfs VARCHAR(100) NULL,
  tmztz INT NULL,
  tm INT NULL
);

-- t_delttgzb: named only by the services' SQL
DROP TABLE IF EXISTS t_delttgzb;
CREATE TABLE t_delttgzb LIKE t_ttgzb;

-- t_delgrgzb: named only by the services' SQL
DROP TABLE IF EXISTS t_delgrgzb;
CREATE TABLE t_delgrgzb LIKE t_grgzb;

-- t_deljjxb: named only by the services' SQL
DROP TABLE IF EXISTS t_deljjxb;
CREATE TABLE t_deljjxb LIKE t_jjxb;

-- t_delsfmxb: named only by the services' SQL
DROP TABLE IF EXISTS t_delsfmxb;
CREATE TABLE t_delsfmxb LIKE t_sfmxb;

-- t_deltfb: named only by the services' SQL
DROP TABLE IF EXISTS t_deltfb;
CREATE TABLE t_deltfb LIKE t_tfb;

-- T_deldrxpjl: named only by the services' SQL
DROP TABLE IF EXISTS T_deldrxpjl;
CREATE TABLE T_deldrxpjl LIKE T_drxpjl;

-- IllnessSort: named only by the services' SQL
DROP TABLE IF EXISTS IllnessSort;
CREATE TABLE IllnessSort (
  ID INT NOT NULL,
  Name TEXT NULL,
  PRIMARY KEY (ID)
);

-- Explain: named only by the services' SQL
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
