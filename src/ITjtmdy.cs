/*
 * Returns dto_tjkhht rows for one fddm and a dwmc string.
 */
using System;
using System.Collections.Generic;
using RENRABEX.Entities.DTO;

namespace RENRABEX.BLL
{
    public interface ITjtmdy
    {
        List<dto_tjkhht> GetTjdwForTmdy(Int16 fddm, string dwmc);
    }
}
