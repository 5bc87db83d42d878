// Stand-in for the Xamarin.InAppBilling component (Google Play In-app Billing v3): the service connection, its billing
// handler and the Product/Purchase records, with only the members the app's PurchaseManager uses. The store behind
// it is PlayStore.cs.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;

namespace Xamarin.InAppBilling
{
    public static class ItemType
    {
        public const string Product = "inapp";
    }

    public class Product
    {
        public string ProductId { get; set; }
        public string Price { get; set; }
        public string Description { get; set; }
    }

    public class Purchase
    {
        public string ProductId { get; set; }
        public string PurchaseToken { get; set; }
    }

    public class InAppBillingServiceConnection
    {
        public delegate void OnConnectedDelegate();

        readonly Activity _activity;

        public InAppBillingServiceConnection(Activity activity, string publicKey)
        {
            _activity = activity;
        }

        public event OnConnectedDelegate OnConnected;

        public InAppBillingHandler BillingHandler { get; private set; }

        /// <summary>Binds to the store; OnConnected follows on the UI thread.</summary>
        public void Connect()
        {
            new Handler(Looper.MainLooper).Post(() => {
                BillingHandler = new InAppBillingHandler(_activity);
                OnConnected?.Invoke();
            });
        }

        /// <summary>Nothing is held open, so there is nothing to unbind.</summary>
        public void Disconnect() { }
    }

    public class InAppBillingHandler
    {
        public delegate void OnProductPurchasedDelegate(int response, Purchase purchase, string purchaseData, string purchaseSignature);

        const int PurchaseRequestCode = 1001;
        readonly Activity _activity;

        internal InAppBillingHandler(Activity activity)
        {
            _activity = activity;
        }

        public event OnProductPurchasedDelegate OnProductPurchased;

        public Task<IList<Product>> QueryInventoryAsync(IList<string> skuList, string itemType)
        {
            IList<Product> products = PlayStore.Catalog.Where(p => skuList.Contains(p.ProductId)).ToList();
            return Task.FromResult(products);
        }

        /// <summary>Opens the store's purchase screen; its answer comes back through the activity's OnActivityResult.</summary>
        public void BuyProduct(Product product)
        {
            var intent = new Intent(_activity, typeof(PlayStore.PurchaseActivity));
            intent.PutExtra(PlayStore.ProductIdExtra, product.ProductId);
            _activity.StartActivityForResult(intent, PurchaseRequestCode);
        }

        public void HandleActivityResult(int requestCode, Result resultCode, Intent data)
        {
            // A purchase the user cancelled is only dropped: the app listens for paid ones alone.
            if (requestCode != PurchaseRequestCode || resultCode != Result.Ok || data.GetIntExtra(PlayStore.ResponseCodeExtra, 1) != 0)
                return;
            string purchaseData = data.GetStringExtra(PlayStore.PurchaseDataExtra);
            var purchase = JsonSerializer.Deserialize<Purchase>(purchaseData, JsonSerializerOptions.Web);
            OnProductPurchased?.Invoke(0, purchase, purchaseData, data.GetStringExtra(PlayStore.SignatureExtra));
        }

        /// <summary>Purchases bought and not yet consumed.</summary>
        public IList<Purchase> GetPurchases(string itemType) => PlayStore.Owned.ToList();

        public bool ConsumePurchase(Purchase purchase) => PlayStore.Owned.RemoveAll(p => p.PurchaseToken == purchase.PurchaseToken) > 0;
    }
}
