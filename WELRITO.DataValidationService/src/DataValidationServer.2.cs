/*
 * Finds the concrete ValidationBase subclasses in one assembly, creates one instance of each, and
 * runs them in turn over a business file and its template. Instance builds the object under a lock
 * on first use, so the type scan happens once per process.
 */
using WELRITO.Data.BusinessData;
using WELRITO.BusinessData;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace WELRITO.DataValidationService
{
    public class DataValidationServer
    {
        public static DataValidationServer Instance
        {
            get
            {
                lock (_thisLock)
                {
                    if (_instance == null)
                    {
                        _instance = new DataValidationServer();
                    }
                }
                return _instance;
            }
        }
        private static DataValidationServer _instance = null;
        private static object _thisLock = new object();

        private List<ValidationBase> _validations = new List<ValidationBase>();
        private DataValidationServer()
        {
            var baseNamespace = this.GetType().Namespace;
            // Only types in the assembly returned by GetCallingAssembly are scanned, and
            // IsSubclassOf also matches indirect subclasses.
            var entryAssemly = Assembly.GetCallingAssembly();

            //Get Validation
            var types = entryAssemly.GetTypes().Where(x => x.IsSubclassOf(typeof(ValidationBase)));
            int index = 0;
            foreach (var type in types)
            {
                if (!type.IsAbstract)//can not be create instance for abstract class
                {
                    // Each type needs a public parameterless constructor; otherwise CreateInstance
                    // throws, the exception leaves Instance, and _instance stays null.
                    var validation = Activator.CreateInstance(type) as ValidationBase;
                    if (validation != null && !_validations.Contains(validation))
                    {
                        // Validations from this class's namespace go first, in discovery order,
                        // and the others follow: found order X (other namespace), A, B (this
                        // namespace) runs as A, B, X.
                        if (type.Namespace.Equals(baseNamespace))
                        {
                            _validations.Insert(index, validation);
                            index++;
                        }
                        else
                            _validations.Add(validation);
                    }
                }
            }
        }

        public bool ValidationData(FileBusinessData data, TemplateBase template)
        {
            foreach (var validation in _validations)
            {
                // Results are not read, and true is returned whatever the validations do; an
                // exception from one stops the rest.
                validation.ValidationData(data, template);
            }
            return true;
        }
    }
}
