/*
 * Wraps a stored template record as a bindable view model. The TemplateBase constructor copies the
 * record's fields in, and ToTemplateBase copies them back out. The parameterless constructor fills
 * in defaults and a fresh Guid for a new template. Each descriptive property raises
 * PropertyChanged on every set, even when the value is unchanged. Dispose releases the parameter
 * stores, which the model may share with the record it was built from.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using WELRITO.Data.BusinessData;
using DataBase = WELRITO.Data.BusinessData;
using GalaSoft.MvvmLight;
namespace WELRITO.Model
{
    public class TemplateModel : ObservableObject, IDisposable
    {
        private int _ID = 0;
        private DateTime _createTime = DateTime.Now;
        private bool _isSelected = false;
        private string _name =string.Empty;
        private string _description =string.Empty;
        private string _frequence = string.Empty;
        private string _modelNumber = string.Empty;
        private string _product = string.Empty;
        /// <summary>
        /// Type is kept as the enum name's text, so a new model starts with "IXSANIX" and passes to
        /// TemplateBase as a string.
        /// </summary>
        private string _type = DataBase.ProductType.IXSANIX.ToString();
        /// <summary>
        /// Unlike the other string fields, _subType starts as null, and the parameterless
        /// constructor never sets it.
        /// </summary>
        private string _subType;
        private string _rcdbVersion = string.Empty;
        private string _sn = string.Empty;
        private string _TEIorESN = string.Empty;

        public DataBase.TemplateOperatePermission OperatePermission { get; set; }

        /// <summary>
        /// XmlIgnore keeps the parameter list out of XML serialization of this model, so a
        /// serialized model carries only the descriptive fields.
        /// </summary>
        [XmlIgnore]
        public List<ParamStore> ParamStores { get; set; }
        /// <summary>
        /// Neither conversion in this class copies Size, ID, FilePath or TEIorESN to or from
        /// TemplateBase, so these values live only on the model.
        /// </summary>
        public int Size { get; set; }

        public string Guid { get; set; }
        public string FilePath { get; set; }

        public int ID
        {
            get
            {
                return _ID;
            }
            set
            {
                _ID = value;
                RaisePropertyChanged(() => ID);
            }
        }

        public DateTime CreatedTime
        {
            get
            {
                return _createTime;
            }
            set
            {
                _createTime = value;
                RaisePropertyChanged(() => CreatedTime);
            }
        }

        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            // Because there is no equality check, setting the same value still raises
            // PropertyChanged.
            set
            {
                _isSelected = value;
                RaisePropertyChanged(() => IsSelected);
            }
        }

        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
                RaisePropertyChanged(() => Name);
            }
        }

        public string Description
        { 
            get
            {
                return _description;
            }
            set
            {
                _description = value;
                RaisePropertyChanged(() => Description);

            }
        }

        public string Frequence
        {
            get
            {
                return _frequence;
            }
            set
            {
                _frequence = value;
                RaisePropertyChanged(() => Frequence);
            }
        }

        public string ModelNumber
        {
            get
            {
                return _modelNumber;
            }
            set
            {
                _modelNumber= value;
                RaisePropertyChanged(() => ModelNumber);
            }
        }

        public string Product
        {
            get
            {
                return _product;
            }
            set
            {
                _product= value;
                RaisePropertyChanged(() => Product);
            }
        }

        public string Type
        {
            get
            {
                return _type;
            }
            set
            {
                _type=value;
                RaisePropertyChanged(() => Type);
            }
        }

        public string SubType
        {
            get
            {
                return _subType;
            }
            set
            {
                _subType = value;
                RaisePropertyChanged(() => SubType);
            }
        }

        public string RcdbVersion
        {
            get
            {
                return _rcdbVersion;
            }
            set
            {
                _rcdbVersion = value;
                RaisePropertyChanged(() => RcdbVersion);
            }
        }

        public string SN
        {
            get
            {
                return _sn;
            }
            set
            {
                _sn= value;
                RaisePropertyChanged(() => SN);
            }
        }


        public string TEIorESN
        {
            get
            {
                return _TEIorESN;
            }
            set
            {
                _TEIorESN = value;
                RaisePropertyChanged(() => TEIorESN);
            }
        }

        /// <summary>
        /// Copies each field through its property setter, so every assignment raises
        /// PropertyChanged, and SerialNumber maps to SN. ParamStores is assigned by reference, so
        /// the model and the record share one list, and disposing the model disposes the record's
        /// stores too. A null data argument fails on the first member access.
        /// </summary>
        public TemplateModel(DataBase.TemplateBase data)
        {
            Description = data.Description; 
            ModelNumber = data.ModelNumber;
            RcdbVersion = data.RcdbVersion;
            Type = data.Type;
            SubType = data.SubType;
            Frequence = data.Frequence;
            Name = data.Name;
            Product = data.Product;
            SN = data.SerialNumber;
            CreatedTime = data.CreatedTime;
            Guid = data.Guid;
            ParamStores = data.ParamStores;
            OperatePermission = data.OperatePermission;
        }

        /// <summary>
        /// Sets defaults for a new template. Each instance gets its own Guid string, CreatedTime is
        /// now, and ParamStores is an empty list, so callers can add to it without a null check.
        /// Type keeps IXSANIX from its field initializer.
        /// </summary>
        public TemplateModel()
        {
            RcdbVersion = "V1.00.01.000";
            Product = "PD800";
            ModelNumber = "70PF0000-1T0AADUxABC0NAA0DBVM000000000000-1Q6AABA2DWWWNAA0CCVAABBBAA000000-00000000";
            Frequence = "U1";
            Name = string.Empty;
            Description = "";
            CreatedTime = DateTime.Now;
            Guid = System.Guid.NewGuid().ToString();
            ParamStores = new List<ParamStore>();
        }

        /// <summary>
        /// Builds a new TemplateBase on each call but hands over the same ParamStores list
        /// reference, so parameter edits made through either object show in both.
        /// </summary>
        public TemplateBase ToTemplateBase()
        {
            TemplateBase templateBase = new TemplateBase();
            templateBase.Description =this.Description; 
            templateBase.ModelNumber =this.ModelNumber;
            templateBase.RcdbVersion = this.RcdbVersion;
            templateBase.Type = this.Type;
            templateBase.SubType=this.SubType;
            templateBase.Frequence = this.Frequence;
            templateBase.Name=this.Name;
            templateBase.Product = this.Product;
            templateBase.SerialNumber = this.SN;
            templateBase.CreatedTime = this.CreatedTime;
            templateBase.Guid = this.Guid;
            templateBase.ParamStores = this.ParamStores;
            templateBase.OperatePermission = this.OperatePermission;
            return templateBase;
        }

        #region Dispose 释放资源
       /// <summary>
       /// Disposes each ParamStore and then empties the list; a null or empty list is skipped. A
       /// second call finds the list empty and does nothing. Since the list may be shared with a
       /// TemplateBase, that record loses its stores as well.
       /// </summary>
       public void Dispose()
       {
           if (ParamStores != null && ParamStores.Any())
           {
               ParamStores.ForEach(x => { x.Dispose(); x = null; });
               ParamStores.Clear();
           }
       }
        #endregion
    }
}
