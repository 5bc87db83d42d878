using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Xamarin.InAppBilling;

namespace TelteVio.Droid
{
    /// <summary>
    /// Sells the credit packages through Google Play billing. A paid purchase is claimed on the
    /// backend, which adds the credit; only a claimed purchase is consumed, so one whose claim
    /// failed is claimed again at the next Initialize.
    /// </summary>
    public class PurchaseManager
    {
        /// <summary>
        /// The credit products in the order the purchase screen shows them.
        /// </summary>
        static readonly IList<string> CreditProductIds = new List<string> { "teltevio.credit.10", "teltevio.credit.25", "teltevio.credit.50" };

        /// <summary>
        /// The app's licence key from the Play Console.
        /// </summary>
        const string PublicKey = "";

        /// <summary>
        /// The store named to the backend with each claimed purchase.
        /// </summary>
        const string Platform = "Android";

        InAppBillingServiceConnection _serviceConnection;
        IList<Product> _products = new List<Product>();
        Purchase _claimingPurchase;

        /// <summary>
        /// Raised once on the UI thread after Initialize, when the products are known; with no
        /// products when the store could not list them.
        /// </summary>
        public event EventHandler ProductsListUpdated;

        public void Initialize(Activity activity)
        {
            AppCore.Instance.ClaimPurchaseSuccess += HandleClaimPurchaseSuccess;
            AppCore.Instance.ClaimPurchaseFailed += HandleClaimPurchaseFailed;

            _serviceConnection = new InAppBillingServiceConnection(activity, PublicKey);
            _serviceConnection.OnConnected += HandleConnected;
            _serviceConnection.Connect();
        }

        public void Uninitialize()
        {
            AppCore.Instance.ClaimPurchaseSuccess -= HandleClaimPurchaseSuccess;
            AppCore.Instance.ClaimPurchaseFailed -= HandleClaimPurchaseFailed;

            if (_serviceConnection != null)
            {
                _serviceConnection.OnConnected -= HandleConnected;
                if (_serviceConnection.BillingHandler != null)
                {
                    _serviceConnection.BillingHandler.OnProductPurchased -= HandleProductPurchased;
                }
                _serviceConnection.Disconnect();
            }
        }

        public IList<Product> GetProducts()
        {
            return _products;
        }

        public void PurchaseProduct(string productId)
        {
            Product product = _products.FirstOrDefault(p => p.ProductId == productId);

            if (product != null && _serviceConnection.BillingHandler != null)
            {
                _serviceConnection.BillingHandler.BuyProduct(product);
            }
        }

        /// <summary>
        /// The store's answer to a purchase comes back through the activity's result.
        /// </summary>
        public void HandleActivityResult(int requestCode, Result resultCode, Intent data)
        {
            _serviceConnection?.BillingHandler?.HandleActivityResult(requestCode, resultCode, data);
        }

        async void HandleConnected()
        {
            InAppBillingHandler billingHandler = _serviceConnection.BillingHandler;
            billingHandler.OnProductPurchased += HandleProductPurchased;

            // Credit paid earlier but not claimed yet is claimed first.
            foreach (Purchase purchase in billingHandler.GetPurchases(ItemType.Product).Where(p => CreditProductIds.Contains(p.ProductId)).ToList())
            {
                await ClaimPurchase(purchase);
            }

            IList<Product> products = await billingHandler.QueryInventoryAsync(CreditProductIds, ItemType.Product);

            // The store may list the products in any order.
            _products = CreditProductIds
                .Select(id => products?.FirstOrDefault(p => p.ProductId == id))
                .Where(p => p != null)
                .ToList();

            ProductsListUpdated?.Invoke(this, EventArgs.Empty);
        }

        async void HandleProductPurchased(int response, Purchase purchase, string purchaseData, string purchaseSignature)
        {
            await ClaimPurchase(purchase);
        }

        /// <summary>
        /// The balance is read again after every claim, whatever its outcome.
        /// </summary>
        async Task ClaimPurchase(Purchase purchase)
        {
            _claimingPurchase = purchase;
            await AppCore.Instance.ClaimPurchase(purchase.PurchaseToken, Platform, purchase.ProductId);
            _claimingPurchase = null;

            AppCore.Instance.RequestAccountBalance();
        }

        void HandleClaimPurchaseSuccess(object sender, EventArgs e)
        {
            if (_claimingPurchase != null)
            {
                _serviceConnection.BillingHandler.ConsumePurchase(_claimingPurchase);
            }
        }

        void HandleClaimPurchaseFailed(object sender, EventArgs e)
        {
            Context context = Application.Context;

            UiManager.Instance.ShowAlert(context.GetString(Resource.String.error_message_title), context.GetString(Resource.String.error_message_general));
        }
    }
}
