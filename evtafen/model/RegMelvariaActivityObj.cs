using System.Collections.Generic;

namespace Galrarix.B.model
{
    /// <summary>
    /// 帐号的软件激活情况（MainWindow 登录后报给 RegMelvariaActivity）
    /// </summary>
    public class RegMelvariaActivityObj
    {
        /// <summary>
        /// "1" 正式版，"0" 试用版
        /// </summary>
        public string MachineState { get; set; }

        /// <summary>
        /// 以 3DES 加密的机器码
        /// </summary>
        public string MachineCode { get; set; }

        public string Melvaria { get; set; }

        public Dictionary<string, string> ToDictionary()
        {
            return new Dictionary<string, string>
            {
                { "MachineState", MachineState },
                { "MachineCode", MachineCode },
                { "Melvaria", Melvaria }
            };
        }
    }
}
