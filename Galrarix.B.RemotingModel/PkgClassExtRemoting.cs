/*
 * Lets remote callers read package class extensions through PkgClassExtBLL: the BaseGroup list for
 * one company, or a single object found by its id.
 */
using System;
using System.Collections.Generic;

namespace Galrarix.B.RemotingModel
{
     public class PkgClassExtRemoting : MarshalByRefObject
     {
        public List<Galrarix.BaseGroup> GetListPkgClassExtByCompId(int compId)
        {
            return Galrarix.B.Offline.BLL.PkgClassExtBLL.GetListPkgClassExtByCompId(compId);
        }

        public Galrarix.B.Model.PkgClassExtObj GetPkgClassExtObjById(int id)
        {
            return Galrarix.B.Offline.BLL.PkgClassExtBLL.GetPkgClassExtObjById(id);
        }
     }
}
