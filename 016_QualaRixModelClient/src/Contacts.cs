/*
 * Bindable contact model built on BaseModel. The selection flag, the add and edit Visibility
 * values, the name parts and the phone number raise change notifications only when their value
 * actually changes. Id, PhoneType, OldType and OldNumber are plain auto-properties with no
 * notification. FullName has no field and is derived on each read by joining the family and given
 * names.
 */
using QualaRix.Model.Server;
using System.Windows;

namespace QualaRix.Model.Client
{
    /// <summary>
    /// 联系人
    /// </summary>
    public class Contacts : BaseModel
    {
        private bool _isChecked;
        /// <summary>
        /// IsAdd and IsEdit store Visibility values directly, so a view can bind them straight to
        /// an element's Visibility without a converter.
        /// </summary>
        private Visibility _isAdd;
        private Visibility _isEdit;
        private string _familyName;
        private string _givenName;
        private string _phoneNumber;

        /// <summary>
        /// 是否选中
        /// </summary>
        public bool IsChecked
        {
            get { return _isChecked; }
            set 
            {
                if (value != _isChecked)
                {
                    _isChecked = value; 
                    RaisePropertyChanged(()=>IsChecked);
                }
            }
        }

        /// <summary>
        /// 是否新增联系人
        /// </summary>
        public Visibility IsAdd 
        {
            get { return _isAdd; }
            set 
            {
                if (value != _isAdd)
                {
                    _isAdd = value;
                    RaisePropertyChanged(() => IsAdd); 
                }
            }
        }

        /// <summary>
        /// 是否修改联系人
        /// </summary>
        public Visibility IsEdit
        {
            get { return _isEdit; }
            set 
            {
                if (value != _isEdit)
                {
                    _isEdit = value;
                    RaisePropertyChanged(() => IsEdit); 
                }
            }
        }

        /// <summary>
        /// 联系人ID
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 联系人姓
        /// </summary>
        public string FamilyName 
        {
            get { return _familyName; }
            set
            {
                // For strings, != compares by value, so assigning an equal string raises nothing;
                // the GivenName and PhoneNumber setters follow the same rule.
                if (value != _familyName)
                {
                    _familyName = value;
                    RaisePropertyChanged(() => FamilyName);
                }
            }
        }

        /// <summary>
        /// 联系人名
        /// </summary>
        public string GivenName 
        {
            get { return _givenName; }
            set
            {
                if (value != _givenName)
                {
                    _givenName = value;
                    RaisePropertyChanged(() => GivenName);
                }
            }
        }

        /// <summary>
        /// 联系人号码类型
        /// </summary>
        public string PhoneType { get; set; }

        /// <summary>
        /// 联系人号码
        /// </summary>
        public string PhoneNumber 
        {
            get { return _phoneNumber; }
            set
            {
                if (value != _phoneNumber)
                {
                    _phoneNumber = value;
                    RaisePropertyChanged(() => PhoneNumber);
                }
            }
        }

        public string OldType { get; set; }

        public string OldNumber { get; set; }

        /// <summary>
        /// No setter in this class announces a FullName change, so a binding to it reflects new
        /// name parts only when it is read again.
        /// </summary>
        public string FullName 
        {
            get 
            {
                string result1 = "", result2 = "";
                if (!string.IsNullOrEmpty(FamilyName))
                {
                    result1 = FamilyName;
                }
                if (!string.IsNullOrEmpty(GivenName))
                {
                    result2 = GivenName;
                }
                // Parts are joined with no separator: FamilyName "Ab" and GivenName "Cd" give
                // "AbCd". A null or empty part contributes "", so when both parts are missing the
                // result is an empty string, never null.
                return result1 + result2;
            }
        }
    }
}
