/*
 * Holds the connection key that the import steps read through, and the import kinds.
 */
namespace Galrarix.B.Offline.DataBaseBusiness
{
   public class ImportBaseClass
    {
        public  string ConectKey { get; set; }
    }

   public enum EnumImportType
   { 
       Comp=0,
       Product=1,
       None=2
   }
}
