/*
 * Marks an instrument record as cancelled and checks whether strings hold numbers, with no state
 * shared between methods. The numeric checks follow different rules, so they can disagree: "+5"
 * passes isNumeric but fails IsNumber.
 */
using System;
using System.Linq;
using EAS.Services;
using RENRABEX.Entities;
using RENRABEX.Data;
using EAS.Data.Linq;
using System.Linq.Expressions;
using EAS.Data.Access;
using System.Text.RegularExpressions;
namespace RENRABEX.BLL
{
    public partial class JianYanBll : RENRABEX.BLL.IJianYan
    {
        public RENRABEX.Data.OperationResult yiqizhuxiao(string yq)
        {
            using (var dc = new DbEntities())
            {
                var rs = new RENRABEX.Data.OperationResult();
                try
                {
                    // First throws when no row matches yq, and the catch turns that into State 0
                    // with the exception message.
                    var yiqi = dc.jy_yiqis.First(t => t.yq == yq);
                    yiqi.zhuxiao = 1;
                    dc.jy_yiqis.Update(yiqi);
                }
                catch (Exception ex)
                {
                    rs.State = 0;
                    rs.Message = ex.Message;
                    return rs;
                }
                rs.State = 1;
                rs.Message = "注销成功！";

                return rs;
            }
        }

             public bool IsNumber(string strNumber)
    {
        Regex notNumberRegex = new Regex(@"[^0-9.-]");
        Regex twoDot = new Regex(@"[0-9]*[.][0-9]*[.][0-9]*");
        Regex twoMinus = new Regex(@"[0-9]*[-][0-9]*[-][0-9]*");
        string realNumberString = @"^([-]|[.]|[-.]|[0-9])[0-9]*[.]*[0-9]+$";
        string intNumberString = @"^[-]?[0-9]+$";
        Regex numberRegex = new Regex("(" + realNumberString + ")|(" + intNumberString + ")");
        // Any character besides digits, dot or minus rejects, as do two dots or two minus signs;
        // the last pattern needs a trailing digit, so "-.5" passes and "5-" fails.
        return !notNumberRegex.IsMatch(strNumber)
          && !twoDot.IsMatch(strNumber)
          && !twoMinus.IsMatch(strNumber)
          && numberRegex.IsMatch(strNumber);
    }

             public static bool isNumeric(string inString)
    {
        // A sign is allowed only as the first character and at most one dot anywhere, so "-3.14"
        // passes.
        inString = inString.Trim();
        bool hasNum = false;
        bool hasDot = false;
        for (int i = 0; i < inString.Length; i++)
        {
            if (Char.IsNumber(inString[i]))
            {
                hasNum = true;
            }
            else if (inString[i] == '.')
            {
                if (hasDot)
                {
                    return false;
                }
                hasDot = true;
            }
            else if (i == 0)
            {
                if (inString[i] != '+' && inString[i] != '-')
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
            // Rejects at index 21, so trimmed strings of 22 or more characters fail.
            if (i > 20)
            {
                return false;
            }
        }
        // A string with no digit, such as "", "+" or ".", returns false.
        return hasNum;
    }
    }
}
