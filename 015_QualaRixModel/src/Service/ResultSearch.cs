/*
 * Pairs a list of AppDetail items with a SearchResult. Each is exposed through a property that
 * reads and writes its own field, and both start null.
 */
using System.Collections.Generic;
using QualaRix.Model.Extension;

namespace QualaRix.Model.Service
{
     public class ResultSearch
    {
         private List<AppDetail> _mobileAppList;
         
         private SearchResult _appStoreAppList;

         public List<AppDetail> MobileAppList
         {
             get { return _mobileAppList; }
             set { _mobileAppList = value; }
         }

         public SearchResult AppStoreAppList
         {
             get { return _appStoreAppList; }
             set { _appStoreAppList = value; }
         }
    }
}
