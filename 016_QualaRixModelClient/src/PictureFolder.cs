/*
 * Extends a phone picture folder with its list of Picture objects and a count derived from that
 * list.
 */
using System.Collections.Generic;
using System.Linq.Expressions;
using QualaRix.Model.Server;

namespace QualaRix.Model.Client
{
    public class PictureFolder : ServerPictureFolder
    {
        private List<Picture> _images;

        public List<Picture> images
        {
            get
            {
                // Creating the list on first read means images never returns null.
                if (_images == null)
                {
                    _images = new List<Picture>();
                }
                return _images;
            }
            set
            {
                _images = value;
                ChildrenCount = value.Count;
            }
        }

        private int _childrenCount;

        /// <summary>
        /// 文件夹中图片个数
        /// </summary>
        public int ChildrenCount
        {
            get
            {
                // Always the live list size: after a 3-item list is assigned the count is 3, and a
                // later images.Add makes it 4 without raising a change notification.
                return images.Count;
            }
            set
            {
                _childrenCount = value;
                RaisePropertyChanged(() => ChildrenCount);
            }
        }
    }
}
