/*
 * Holds one printable label and, through jymx, the items printed on it: dto_json.tag holds a list
 * of these, each jymx holds dto_tmmx groups, and each group's xmlist holds dto_item rows. Nearly
 * every field is a string, so numbers and codes arrive already formatted; the exceptions are the
 * ints brzt, fbzms, xb, sexdm, txmgs, batch, jllx and typeid and the DateTimes kdsj and qdsj. No
 * list is created here, so jymx stays null until a caller assigns it.
 */
using System;
using System.Collections.Generic;

namespace RENRABEX.Entities.DTO
{
    /// <summary>A specimen or examinee label as the label printer takes it.</summary>
    public class dto_tmdy
    {
        public string age { get; set; }
        public string amk { get; set; }
        public string bamk { get; set; }
        public string bf { get; set; }
        public string bv { get; set; }
        public string bx { get; set; }
        public string caoshouyisheng { get; set; }
        public string zhuguanys { get; set; }
        public string dytm { get; set; }
        public string groupCode { get; set; }
        public string jjhp { get; set; }
        public string kdys { get; set; }
        public string qyhm { get; set; }
        public string sheng { get; set; }
        /// <summary>
        /// A string, matching the jytm parameter of RisAdapter.RisYyysqSave.
        /// </summary>
        public string jytm { get; set; }
        public string dw { get; set; }
        public string je { get; set; }
        public string value { get; set; }
        public string jcyq { get; set; }
        public string jcyy { get; set; }
        public string type { get; set; }
        public string field1 { get; set; }
        public string web { get; set; }
        public string jytms { get; set; }
        public string pname { get; set; }
        public string sqdh { get; set; }
        public string bed { get; set; }
        public string bedname { get; set; }
        public string username { get; set; }
        public string userage { get; set; }
        public string hmtj { get; set; }
        public string tscode { get; set; }
        public string pumpid { get; set; }
        public string rgnum { get; set; }
        public string note { get; set; }
        /// <summary>
        /// A string here, while DataHelper.getEnCount takes an int amksl and returns it unchanged,
        /// so "2" has to be parsed to 2 before that call.
        /// </summary>
        public string amksl { get; set; }
        public string srg { get; set; }
        public string ts { get; set; }
        public string x { get; set; }
        public string y { get; set; }
        public string abo { get; set; }
        public string nl { get; set; }
        public string sex { get; set; }
        public string rg { get; set; }
        public string zqpxq { get; set; }
        public string ame { get; set; }
        public string mz { get; set; }
        public string yc { get; set; }
        public string bc { get; set; }
        public string rc { get; set; }
        public string bz { get; set; }
        public string tw { get; set; }
        public string xueya1 { get; set; }
        public string xueya0 { get; set; }
        public string xutang { get; set; }
        public string ps { get; set; }
        public string hxpl { get; set; }
        public string hgxa { get; set; }
        public string crp { get; set; }
        public string prot { get; set; }
        public string ag { get; set; }
        public string atp { get; set; }
        public string map { get; set; }
        public string usg { get; set; }
        public string xyg { get; set; }
        public string jyg { get; set; }
        public string sg { get; set; }
        public string sqzd { get; set; }
        public string yqcs { get; set; }
        public string sj { get; set; }
        /// <summary>
        /// A string here but an int in dto_gzb and dto_tjdjxx, so the int 123 has to become "123"
        /// before it is stored.
        /// </summary>
        public string tm { get; set; }
        public int brzt { get; set; }
        public int fbzms { get; set; }
        /// <summary>
        /// kdsj and qdsj are non-nullable, so unset ones hold DateTime.MinValue.
        /// </summary>
        public DateTime kdsj { get; set; }
        public int xb { get; set; }
        public int sexdm { get; set; }
        public DateTime qdsj { get; set; }
        /// <summary>
        /// Null until assigned, so create the list before adding groups to it.
        /// </summary>
        public List<dto_tmmx> jymx { get; set; }
        public int txmgs { get; set; }
        public int batch { get; set; }
        public int jllx { get; set; }
        public int typeid { get; set; }
    }
}
