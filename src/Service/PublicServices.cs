/*
 * Two services each hold a NewsData reference assigned through a property. Their Init runs the
 * base initialization and then throws ArgumentNullException when NewsData is still null, so the
 * property must be set before Init is called.
 */
using Eltatra.Data;
using log4net;
using Eltatra.Utility;

namespace Eltatra.Service
{
    public class PublicHomeService : BaseService
    {
        private NewsData _newsData;

        public NewsData NewsData
        {
            set { _newsData = value; }
            get { return _newsData; }
        }

        public void Init()
        {
            base.Init();

            ArgumentValidationUtility.ThrowOnNull(NewsData, "NewsData");
        }
    }

    public class PublicNewsItemService : BaseService
    {
        private NewsData _newsData;

        public NewsData NewsData
        {
            set { _newsData = value; }
            get { return _newsData; }
        }

        public void Init()
        {
            base.Init();

            ArgumentValidationUtility.ThrowOnNull(NewsData, "NewsData");
        }
    }
}
