/*
 * Discovers upgrade and conversion steps by reflection when the server is constructed, creating an
 * instance of each concrete subclass of BusinessDataUpgradeBase and FileDataConvertBase in the
 * scanned assembly and keeping those with a non-empty StartVersion.
 */
using WELRITO.BusinessData;
using WELRITO.FileDataDefine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace WELRITO.BusinessDataUpgradeService
{
    public class BusinessDataUpgradeServer : InstanceBase<BusinessDataUpgradeServer>
    {
        private List<BusinessDataUpgradeBase> _upgraders = new List<BusinessDataUpgradeBase>();
        private List<FileDataConvertBase> _converters = new List<FileDataConvertBase>();

        public BusinessDataUpgradeServer():base()
        {
            LoadUpgraders();
        }

        private void LoadUpgraders()
        {
            // Only types in this one assembly are scanned, so subclasses defined in other
            // assemblies are not found.
            Assembly ass = Assembly.GetCallingAssembly();
            foreach (Type item in ass.GetTypes().Where(x => x.IsSubclassOf(typeof(BusinessDataUpgradeBase))))
            {
                if (item.IsAbstract)
                {
                    continue;
                }
                // CreateInstance needs a parameterless constructor; a subclass without one throws
                // here and aborts construction of the server.
                BusinessDataUpgradeBase bdu = Activator.CreateInstance(item) as BusinessDataUpgradeBase;
                // StartVersion is read straight after construction, so a subclass must set it in
                // its constructor or it is silently dropped.
                if (bdu != null && !String.IsNullOrEmpty(bdu.StartVersion))
                {
                    _upgraders.Add(bdu);
                }
            }

            foreach (Type item in ass.GetTypes().Where(x => x.IsSubclassOf(typeof(FileDataConvertBase))))
            {          
                if (item.IsAbstract)
                {
                    continue;
                }
                FileDataConvertBase bdu = Activator.CreateInstance(item) as FileDataConvertBase;
                if (bdu != null && !String.IsNullOrEmpty(bdu.StartVersion))
                {
                    _converters.Add(bdu);
                }
            }
        }

        public bool UpgradeBusinessData(FileData fileData, FileBusinessData businessData, string destDataVersion)
        {
            return true;
        }
    }
}
