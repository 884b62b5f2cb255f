/*
 * View-model support types: a base class that stores a property value and raises PropertyChanged
 * only on a real change, a plain education entry, and a user profile view model. UserInfoViewModel
 * wraps a UserIntroInfo record and reads and writes most properties straight through to it,
 * translating sex codes and the birthday format for display. Only the avatar and QR code URLs are
 * kept in fields, resolved once when the view model is built.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using com.dallato.app.Service;
using com.dallato.app.Po;

namespace com.dallato.app
{
    public abstract class BindableViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Compares the values with the type's default equality comparer, stores the new one
        /// through the ref parameter and raises PropertyChanged with the caller's member name only
        /// when they differ. Any exception, including one thrown by a handler, is swallowed, and
        /// the new value is still stored.
        /// </summary>
        protected virtual void OnPropertyChanged<T>(ref T oldValue, T newValue,
            [CallerMemberName] string propertyName = null)
        {
            try
            {
                if (!EqualityComparer<T>.Default.Equals(oldValue, newValue))
                {
                    oldValue = newValue;
                    if (PropertyChanged != null)
                        PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }
            catch (Exception)
            {
                oldValue = newValue;
            }
        }

    }

    public class EduItem
    {
        public string School { get; set; }
        public string Period { get; set; }

    }

    public class UserInfoViewModel : BaseViewModel
    {
        string _headingImg;

        string _qrUrl;

        /// <summary>
        /// Starts empty; nothing here fills it.
        /// </summary>
        public ObservableCollection<EduItem> Edu { get; set; }

        /// <summary>
        /// Backing record; the setters change it in place, so anyone holding the same instance sees
        /// the changes.
        /// </summary>
        Po.UserIntroInfo poUii;

        public Po.UserIntroInfo PoUserIntro
        {
            get { return poUii; }
        }

        public UserInfoViewModel(Po.UserIntroInfo poUii)
        {
            this.poUii = poUii;
            Edu = new ObservableCollection<EduItem>();
            // Both URLs are resolved synchronously by blocking on Task.Run(...).Result, so
            // construction waits for the media service, and any failure surfaces as an
            // AggregateException.
            _headingImg = Task.Run(async () => await MediaFileService.Instance.GetUrl(poUii.icon_id)).Result;
            _qrUrl = Task.Run(async () => await MediaFileService.Instance.GetUrl(poUii.qrcode_pic_id)).Result;
        }

        public string Name
        {
            get { return poUii.name; }
            set
            {
                poUii.name = value;
                OnPropertyChanged("Name");
            }
        }

        public string Sex
        {
            get
            {
                // Codes 1 and 2 map to the male and female labels; 0 and any unknown code read as
                // other.
                switch (poUii.sex)
                {
                    case 0:
                        return "其他";
                    case 1:
                        return "男";
                    case 2:
                        return "女";
                    default:
                        return "其他";
                }
            }
            set
            {
                // Reverse mapping: any text other than the male or female label stores 0.
                switch (value)
                {
                    case "男":
                        poUii.sex = 1;
                        break;
                    case "女":
                        poUii.sex = 2;
                        break;
                    default:
                        poUii.sex = 0;
                        break;
                }
                OnPropertyChanged("Sex");
            }
        }

        public string HeadingImg
        {
            get { return _headingImg; }
            set
            {
                SetField(ref _headingImg, value);
            }
        }

        public string Birthday
        {
            get
            {
                // Parts are not zero-padded, so month 7 day 3 reads "7月3日" after the year.
                return poUii.birthday.Year + "年" +
                    poUii.birthday.Month + "月" +
                    poUii.birthday.Day + "日";
            }
            set
            {
                // DateTime.Parse uses the current culture and throws FormatException on text it
                // cannot read, which leaves the stored birthday unchanged.
                poUii.birthday = DateTime.Parse(value);
                OnPropertyChanged("Birthday");
            }
        }

        public string Address
        {
            get
            {
                return poUii.area_address;
            }
            set
            {
                // The value must not be null, because Split is called on it before it is stored.
                var segmentCount = value.Split("|".ToCharArray()).Length;
                poUii.area_address = value;
                OnPropertyChanged("Address");
            }
        }

        public string QrUrl
        {
            get { return _qrUrl; }
            set
            {
                SetField(ref _qrUrl, value);
            }
        }

        public string Desc
        {
            get { return poUii.introduction; }
            set
            {
                poUii.introduction = value;
                OnPropertyChanged("Desc");
            }
        }

        public string Tags
        {
            get { return poUii.job_custom_title; }
            set
            {
                poUii.job_custom_title = value;
                OnPropertyChanged("Tags");
            }
        }

    }

}
