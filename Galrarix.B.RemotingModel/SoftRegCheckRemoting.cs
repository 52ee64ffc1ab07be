/*
 * Lets remote clients run a license check. CheckLisence sets static product fields on SoftReg,
 * calls the instance's CheckLisence and returns its integer result, or 0 if anything throws.
 */
using System;
using Galrarix.Lisence;


namespace Galrarix.B.RemotingModel
{
    /// <summary>
    /// 提供软件授权验证的 远程访问
    /// </summary>
    public class SoftRegCheckRemoting : MarshalByRefObject
    {
        #region Public Methods ...

        /// <summary>
        /// 得到类授权
        /// </summary>
        /// <returns></returns>
        public int CheckLisence()
        {
            // The check fills expireDate, but the value is thrown away; only the integer reaches
            // the caller.
            DateTime? expireDate = null;
            try
            {
                //设置产品验证信息进行验证
                SoftReg.ProdID = "MDOfflineService";
                SoftReg.SoftName = "Contoso离线服务";
                SoftReg.isMain = true;

                return SoftReg.GetInstance().CheckLisence(ref expireDate, false, false);
            }
            catch (Exception)
            {
            }

            // A thrown exception is swallowed and reported as 0, so callers cannot tell it apart
            // from a check that itself returns 0.
            return 0;
        }

        #endregion
    }
}
