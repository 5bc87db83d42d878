// Stand-in for Google Play's side of in-app billing: the three TelteVio credit products, the purchase screen, and the
// purchases owned on this device. The purchase screen answers every purchase unpaid (cancelled by the user); only a
// test's own call to BillingTestHooks.MakeNextPurchasePaid makes the next one paid.
using System.Collections.Generic;
using System.Text.Json;
using System.Threading;
using Android.App;
using Android.Content;
using Android.OS;

namespace Xamarin.InAppBilling
{
    public static class BillingTestHooks
    {
        /// <summary>For tests only: the next purchase is paid and carries <paramref name="purchaseToken"/>.</summary>
        public static void MakeNextPurchasePaid(string purchaseToken) => PlayStore.NextPaidToken = purchaseToken;
    }

    static class PlayStore
    {
        internal const string ProductIdExtra = "productId";
        internal const string ResponseCodeExtra = "RESPONSE_CODE";
        internal const string PurchaseDataExtra = "INAPP_PURCHASE_DATA";
        internal const string SignatureExtra = "INAPP_DATA_SIGNATURE";

        internal static readonly Product[] Catalog = {
            new Product { ProductId = "teltevio.credit.10", Price = "$10.00", Description = "10 USD of TelteVio credit" },
            new Product { ProductId = "teltevio.credit.25", Price = "$25.00", Description = "25 USD of TelteVio credit" },
            new Product { ProductId = "teltevio.credit.50", Price = "$50.00", Description = "50 USD of TelteVio credit" },
        };

        internal static readonly List<Purchase> Owned = new List<Purchase>();

        internal static string NextPaidToken;

        /// <summary>The store's purchase screen: its answer is set when it opens, and it closes as soon as it shows.</summary>
        internal class PurchaseActivity : Activity
        {
            protected override void OnCreate(Bundle savedInstanceState)
            {
                base.OnCreate(savedInstanceState);
                string token = Interlocked.Exchange(ref NextPaidToken, null);
                var data = new Intent();
                if (token == null)
                {
                    data.PutExtra(ResponseCodeExtra, 1);
                    SetResult(Result.Canceled, data);
                }
                else
                {
                    var purchase = new Purchase { ProductId = Intent.GetStringExtra(ProductIdExtra), PurchaseToken = token };
                    Owned.Add(purchase);
                    data.PutExtra(ResponseCodeExtra, 0);
                    data.PutExtra(PurchaseDataExtra, JsonSerializer.Serialize(purchase, JsonSerializerOptions.Web));
                    data.PutExtra(SignatureExtra, "");
                    SetResult(Result.Ok, data);
                }
            }

            protected override void OnResume()
            {
                base.OnResume();
                Finish();
            }
        }
    }
}
