/*
 * Declares the paging query callback, which reports the total count through its ref argument, and
 * the two picture kinds.
 */
using System.Collections.Generic;

namespace Galrarix.B.Offline.Plgin
{
    public delegate List<Galrarix.BaseLeaf> ButtonClickLogic(int page, int ncount, ref int nTotal);

    public enum PicShowType
    {
        Physicalmap,
        Modelmap
    }
}
