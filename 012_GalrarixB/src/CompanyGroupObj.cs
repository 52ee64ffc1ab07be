/*
 * Serializable group type that adds no members to BaseGroup.
 */
using System;

namespace Galrarix.B
{
    [Serializable]
    public class CompanyGroupObj : BaseGroup
    {
    }
}
