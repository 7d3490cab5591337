/*
 * Groups search results into four lists: contacts, SMS, phone apps as AppDetail objects, and
 * app-store results as plain strings.
 */
using System.Collections.Generic;
namespace QualaRix.Model.Client
{
   public class ResultSearch
    {
       /// <summary>
       /// No list is created here, so each property stays null until a caller assigns one.
       /// </summary>
       private List<Contacts> _contactsList;

       public List<Contacts> ContactsList
       {
           get { return _contactsList; }
           set { _contactsList = value; }
       }
       private List<SMS> _smsList;

       public List<SMS> SMSList
       {
           get { return _smsList; }
           set { _smsList = value; }
       }
       private List<AppDetail> _mobileAppList;

       public List<AppDetail> MobileAppList
       {
           get { return _mobileAppList; }
           set { _mobileAppList = value; }
       }

       private List<string> _appStoreAppList;

       public List<string> AppStoreAppList
       {
           get { return _appStoreAppList; }
           set { _appStoreAppList = value; }
       }
    }
}
