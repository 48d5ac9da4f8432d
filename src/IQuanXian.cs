/*
 * Declares menus, SYS_ASS entries and per-user rights; several reads return a string instead of a
 * typed list.
 */
using System.Collections.Generic;
using RENRABEX.Data;
using RENRABEX.Entities;

namespace RENRABEX.BLL
{
    public interface IQuanXian
    {
        List<SYS_ASS> getAssList();
        OperationResult addASS(SYS_ASS ass);
        SYS_ASS getAss(string assguid);
        /// <summary>
        /// lx is a byte, the only byte parameter in this interface.
        /// </summary>
        string getMunelist(byte lx);
        string getAssModuleList();
        OperationResult setMenu(SYS_MENU sm);
        OperationResult deleteMune(int mid);
        SYS_MENU getMenu(int mid);
        string getUserMenu(string p);
        string getczylist(string fdid);
        string getlrqx(string czy);
        /// <summary>
        /// Takes the full list of ksbm values for _czy in one call.
        /// </summary>
        OperationResult setuserksqx(string _czy, List<int> ksbms);
    }
}
