/*
 * Declares the t_czygl accounts: login, listing by bm, password and image changes, and insert.
 */
using System.Collections.Generic;
using RENRABEX.Data;
using RENRABEX.Entities;

namespace RENRABEX.BLL
{
    public interface It_czygl
    {
        /// <summary>
        /// Login checks username and userpass for an fd; Login2 takes no password at all.
        /// </summary>
        t_czygl Login(string username, string userpass, int fd);
        t_czygl Login2(string username, int fd);
        List<t_czygl> GetList();
        OperationResult UpdatePass(string username, string oldpass, string newpass);
        List<t_czygl> GetczyglBybm(short bm);
        OperationResult SuperUpdatePass(short bm, string newpass, string username);
        /// <summary>
        /// SuperUpdatePass2 and SuperUpdateImage1 take the same parameters, including a byte
        /// buffer, so only their names set them apart.
        /// </summary>
        OperationResult SuperUpdatePass2(short bm, string newpass, string username, byte[] buffByte);
        OperationResult SuperUpdateImage1(short bm, string newpass, string username, byte[] buffByte);
        OperationResult Insert(t_czygl czy);
    }
}
