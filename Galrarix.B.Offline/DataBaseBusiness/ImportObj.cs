namespace Galrarix.B.Offline.DataBaseBusiness
{
    /// <summary>
    /// 导入各种对象
    /// </summary>
   public  class ImportObj:ImportBaseClass
    {
       /// <summary>
       /// 导入LinkBrankIndustry
       /// </summary>
       /// <returns></returns>
       public void ImportLinkBrankIndustry()
       {
       }
    }
}
