/*
 * Owns one BannerView that is created and loaded as soon as the object is built, and shows or
 * hides it when Visible changes, but only while the owning component is active.
 */
using GoogleMobileAds.Api;

namespace Obtanix.GoogleMobileAds
{
    public class AdBanner
    {
        private readonly IAdvertisementOwner _owner;
        private readonly EventLogger<AdBanner> _logger = new EventLogger<AdBanner>(true);
        private BannerView _view;
        private bool _visible;

        public AdBanner(IAdvertisementOwner owner, BannerAdSetting setting)
        {
            _owner = owner;
            Load(setting);
        }

        public bool Visible
        {
            get { return _visible; }
            set
            {
                // Setting the current value again does nothing, so Show or Hide runs only on a
                // real change.
                if (_visible == value)
                {
                    return;
                }
                _visible = value;

                // While the owner is inactive only the flag changes, and the view keeps its
                // current state.
                if (_owner.IsActive)
                {
                    if (value)
                    {
                        _view.Show();
                    }
                    else
                    {
                        _view.Hide();
                    }
                }
            }
        }

        private void Load(BannerAdSetting setting)
        {
            _logger.Log("Load");

            _view = new BannerView(setting.AdUnitId, AdSize.Banner, setting.Position);
            var request = _owner.CreateAdRequest();
            _view.LoadAd(request);
            _visible = true;
        }
    }
}
