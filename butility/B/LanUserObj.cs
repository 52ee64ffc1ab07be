/*
 * Models a LAN user as a leaf for the shared tree or list display. The base ID comes from LanID,
 * the main caption from LanName and the second line from LanIP. The icon is a per-user logo looked
 * up with LanID and CompID, or a bundled default image.
 */
using Galrarix;

namespace Galrarix.B
{
    public  class LanUserObj : Galrarix.BaseLeaf
    {
        public int LanID { set; get; }
        public string LanIP{ set; get; }
        private string lan_name;
        public string LanName
        {
            set { lan_name = value; }
            get { return lan_name; }
        }
         
        public int CompID { set; get; }
        public override int ID
        {
            get
            {
                return MdConvert.ToInt32(this.LanID, 0);
            }
        }
        public override string ViewName
        {
            get
            {
                return this.LanName;
            }
        }

        public override string IconPath
        {
            get
            {
                // A LanID of zero or less gives no user to look a logo up for, so the packaged
                // default image is returned instead.
                if (this.ID > 0)
                {
                    return ImageUtility.GetUserLogoPath(MdConvert.ToInt32(this.LanID, 0), this.CompID, false, "");
                }
                else
                {
                    return "pack://application:,,,/butility;component/images/userDefaultLogo.jpg";
                }
            }
        }

        public override string SubViewName
        {
            get
            {
                return this.LanIP;
            }
        }

        public bool isOnline { set; get; }
    }
}
