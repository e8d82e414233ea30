using System.Collections.Generic;
using System.Linq;
using WELRITO.Data.BusinessData;

namespace WELRITO.DataManager
{
    /// <summary>
    /// The program's data in memory: the header of every saved template (filled at start from the
    /// template header XML, see TemplateHeaderFile) and the templates open in an editor.
    /// </summary>
    public class DataCenter
    {
        private static readonly object _lock = new object();
        private static DataCenter _instance;

        public static DataCenter Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_lock)
                    {
                        if (_instance == null)
                        {
                            _instance = new DataCenter();
                        }
                    }
                }
                return _instance;
            }
        }

        private readonly Dictionary<string, TemplateBase> _templateDatas = new Dictionary<string, TemplateBase>();

        private DataCenter()
        {
            TemplateHeaderFiles = new List<TemplateBase>();
        }

        /// <summary>
        /// Template headers (no parameter stores), one per template Guid.
        /// </summary>
        public List<TemplateBase> TemplateHeaderFiles { get; private set; }

        /// <summary>
        /// Adds the header, or replaces the one with the same Guid in its place.
        /// </summary>
        public void AddTemplateHeaderFile(TemplateBase header)
        {
            if (header == null)
            {
                return;
            }
            lock (TemplateHeaderFiles)
            {
                var index = TemplateHeaderFiles.FindIndex(x => x.Guid == header.Guid);
                if (index >= 0)
                {
                    TemplateHeaderFiles[index] = header;
                }
                else
                {
                    TemplateHeaderFiles.Add(header);
                }
            }
        }

        public void RemoveTemplateHeaderFile(string guid)
        {
            lock (TemplateHeaderFiles)
            {
                TemplateHeaderFiles.RemoveAll(x => x.Guid == guid);
            }
        }

        /// <summary>
        /// Registers a template opened in an editor, by its Guid.
        /// </summary>
        public void AddTemplateData(TemplateBase template)
        {
            if (template == null)
            {
                return;
            }
            lock (_templateDatas)
            {
                _templateDatas[template.Guid] = template;
            }
        }

        public void RemoveTemplateData(string guid)
        {
            if (guid == null)
            {
                return;
            }
            lock (_templateDatas)
            {
                _templateDatas.Remove(guid);
            }
        }
    }
}
