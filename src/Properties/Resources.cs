/*
 * Exposes the assembly's resources named DopravaBaliky.Properties.Resources through a cached
 * ResourceManager and stores a culture setting.
 */
using System.ComponentModel;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;

namespace DopravaBaliky.Properties {
    class Resources {
        private static System.Resources.ResourceManager _resMgr;
        private static System.Globalization.CultureInfo _resCulture;

        /// <summary>
        /// Internal constructor; all members are static.
        /// </summary>
        internal Resources() {
        }

        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        public static System.Resources.ResourceManager ResourceManager {
            get {
                // Created on first read and kept, so later reads reuse the same manager.
                if ((_resMgr == null)) {
                    System.Resources.ResourceManager temp = new System.Resources.ResourceManager(@"DopravaBaliky.Properties.Resources", typeof(Resources).Assembly);
                    _resMgr = temp;
                }
                return _resMgr;
            }
        }

        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        public static System.Globalization.CultureInfo Culture {
            get {
                // Null until assigned; this class itself never reads it.
                return _resCulture;
            }
            set {
                _resCulture = value;
            }
        }
    }
}
