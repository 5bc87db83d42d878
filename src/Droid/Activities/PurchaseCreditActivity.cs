/*
 * Sells credit through in-app billing. OnCreate shows a progress bar and starts a PurchaseManager.
 * When it raises ProductsListUpdated, up to three package rows are filled from the first three
 * products and made clickable. Tapping a row selects it, recolors all rows, puts the row's price
 * on the buy button and shows the button. The buy button purchases the product at the selected
 * index. Activity results are forwarded to the PurchaseManager, and it is uninitialized in
 * OnDestroy.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.Content;
using Android.Views;
using Android.Widget;
using System;
using System.Collections.Generic;
using Xamarin.InAppBilling;

namespace TelteVio.Droid.Activities
{
    [Activity(Icon = "@mipmap/icon", Theme = "@style/CustomTheme.Main", ScreenOrientation = ScreenOrientation.Portrait)]
    public class PurchaseCreditActivity : BaseActivity
    {
        //controls
        Button _buyCreditButton;

        //private members
        List<LinearLayout> _packagesItemList;
        /// <summary>
        /// Created in OnCreate and released in OnDestroy.
        /// </summary>
        PurchaseManager _purchaseManager;
        /// <summary>
        /// Index of the selected package. It is used both for _packagesItemList and for the product
        /// list, which relies on row i showing products[i].
        /// </summary>
        int _currentItem = 0;

        #region lifecycle

        protected override int LayoutResource
        {
            get { return Resource.Layout.purchase_credit_layout; }
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            SetToolbarTitle(GetString(Resource.String.purchase_credit_title));

            // Stays visible until the product list arrives in
            // _purchaseManager_ProductsListUpdated.
            UiManager.Instance.ShowProgressBar(true);

            InitializePurchaseManager();

            ShowBuyCreditButton(false);
        }

        protected override void OnDestroy()
        {
            // Guarded so OnDestroy tolerates a manager that was never created.
            if (_purchaseManager != null)
            {
                _purchaseManager.Uninitialize();
            }

            base.OnDestroy();
        }

        #endregion

        #region PurchaseManager

        void InitializePurchaseManager()
        {
            _purchaseManager = new PurchaseManager();
            _purchaseManager.Initialize(this);

            // The view setup depends on the product list, so it runs from this handler rather than
            // from OnCreate.
            _purchaseManager.ProductsListUpdated += _purchaseManager_ProductsListUpdated;
        }

        void _purchaseManager_ProductsListUpdated(object sender, EventArgs e)
        {
            InitializeControls();
            UiManager.Instance.ShowProgressBar(false);
        }

        #endregion

        #region controls

        void InitializeControls()
        {
            _buyCreditButton = (Button)FindViewById(Resource.Id.purchase_credit_buy_credit_button);

            FillPackagesItemList();

            HandleControls();
        }

        /// <summary>
        /// The three row handlers differ only in the index they select. Each updates colors, then
        /// button text, then visibility.
        /// </summary>
        void HandleControls()
        {
            LinearLayout item0 = (LinearLayout)FindViewById(Resource.Id.purchase_credit_item_0);
            if (item0 != null)
            {
                item0.Click += (object a, EventArgs c) =>
                {
                    _currentItem = 0;
                    UpdatePackagesItemsColors();
                    UpdateBuyCreditButtonText();
                    ShowBuyCreditButton(true);
                };
            }

            LinearLayout item1 = (LinearLayout)FindViewById(Resource.Id.purchase_credit_item_1);
            if (item1 != null)
            {
                item1.Click += (object a, EventArgs c) =>
                {
                    _currentItem = 1;
                    UpdatePackagesItemsColors();
                    UpdateBuyCreditButtonText();
                    ShowBuyCreditButton(true);
                };
            }

            LinearLayout item2 = (LinearLayout)FindViewById(Resource.Id.purchase_credit_item_2);
            if (item2 != null)
            {
                item2.Click += (object a, EventArgs c) =>
                {
                    _currentItem = 2;
                    UpdatePackagesItemsColors();
                    UpdateBuyCreditButtonText();
                    ShowBuyCreditButton(true);
                };
            }

            if (_buyCreditButton != null)
            {
                _buyCreditButton.Click += (object a, EventArgs c) =>
                {
                    System.Console.WriteLine("BuyCreditButton clicked");

                    // products[_currentItem] matches the highlighted row because
                    // FillPackagesItemList binds row i to product i.
                    IList<Product> products = _purchaseManager.GetProducts();
                    string productId = products[_currentItem].ProductId;

                    _purchaseManager.PurchaseProduct(productId);
                };
            }
        }

        /// <summary>
        /// Row 0 is filled when there is at least one product. Rows 1 and 2 are added only when a
        /// matching product exists, so the list holds at most three rows and never more than the
        /// product count. For example, with two products the list holds item0 and item1 and item2
        /// stays unfilled. The bonus values "0", "5" and "10" are fixed per row, not taken from the
        /// products.
        /// </summary>
        void FillPackagesItemList()
        {
            _packagesItemList = new List<LinearLayout>();

            if (_packagesItemList != null)
            {
                IList<Product> products = _purchaseManager.GetProducts();

                if (products != null && products.Count > 0)
                {
                    LinearLayout item0 = (LinearLayout)FindViewById(Resource.Id.purchase_credit_item_0);

                    if (item0 != null)
                    {
                        _packagesItemList.Add(item0);
                        FillPackagesItem(ref item0, products[0].Price, "0", products[0].Description);
                    }

                    LinearLayout item1 = (LinearLayout)FindViewById(Resource.Id.purchase_credit_item_1);
                    if (item1 != null && products.Count > 1)
                    {
                        _packagesItemList.Add(item1);
                        FillPackagesItem(ref item1, products[1].Price, "5", products[1].Description);
                    }

                    LinearLayout item2 = (LinearLayout)FindViewById(Resource.Id.purchase_credit_item_2);
                    if (item2 != null && products.Count > 2)
                    {
                        _packagesItemList.Add(item2);
                        FillPackagesItem(ref item2, products[2].Price, "10", products[2].Description);
                    }
                }
            }
        }

        /// <summary>
        /// Gives the row at _currentItem the *Selected background and text colors and every other
        /// row the *NotSelected ones. Missing text views inside a row are skipped.
        /// </summary>
        void UpdatePackagesItemsColors()
        {
            if (_packagesItemList != null && _packagesItemList.Count > 0)
            {
                for (int i = 0; i < _packagesItemList.Count; i++)
                {
                    LinearLayout item = _packagesItemList[i];

                    TextView valueTextView = item.FindViewById<TextView>(Resource.Id.purchase_credit_package_value);
                    TextView bonusTextView = item.FindViewById<TextView>(Resource.Id.purchase_credit_package_bonus);
                    TextView descriptionTextView = item.FindViewById<TextView>(Resource.Id.purchase_credit_package_description);

                    if (_currentItem == i)
                    {
                        //selected
                        if (item != null) { item.SetBackgroundColor(new Color(ContextCompat.GetColor(this, Resource.Color.backgroundSelected))); }
                        if (valueTextView != null) { valueTextView.SetTextColor(new Color(ContextCompat.GetColor(this, Resource.Color.greenValueSelected))); }
                        if (bonusTextView != null) { bonusTextView.SetTextColor(new Color(ContextCompat.GetColor(this, Resource.Color.whiteValueSelected))); }
                        if (descriptionTextView != null) { descriptionTextView.SetTextColor(new Color(ContextCompat.GetColor(this, Resource.Color.descriptionSelected))); }
                    }
                    else
                    {
                        //not selected
                        if (item != null) { item.SetBackgroundColor(new Color(ContextCompat.GetColor(this, Resource.Color.backgroundNotSelected))); }
                        if (valueTextView != null) { valueTextView.SetTextColor(new Color(ContextCompat.GetColor(this, Resource.Color.greenValueNotSelected))); }
                        if (bonusTextView != null) { bonusTextView.SetTextColor(new Color(ContextCompat.GetColor(this, Resource.Color.whiteValueNotSelected))); }
                        if (descriptionTextView != null) { descriptionTextView.SetTextColor(new Color(ContextCompat.GetColor(this, Resource.Color.descriptionNotSelected))); }
                    }
                }
            }
        }

        /// <summary>
        /// Formats the button label from the purchase_credit_button_text string with the selected
        /// row's value text, which FillPackagesItem set to the product price. It also makes the
        /// button visible.
        /// </summary>
        void UpdateBuyCreditButtonText()
        {
            if (_buyCreditButton != null)
            {
                if (_packagesItemList != null && _packagesItemList.Count > 0)
                {
                    LinearLayout item = _packagesItemList[_currentItem];

                    if (item != null)
                    {
                        TextView valueTextView = item.FindViewById<TextView>(Resource.Id.purchase_credit_package_value);

                        if (valueTextView != null)
                        {
                            string buttonText = string.Format(GetString(Resource.String.purchase_credit_button_text), valueTextView.Text);
                            _buyCreditButton.Text = buttonText;
                            _buyCreditButton.Visibility = ViewStates.Visible;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fills a row's value, bonus and description. Bonus "0" hides the bonus label with
        /// Invisible, so row height is kept. Any other bonus, e.g. "5", is inserted into the
        /// purchase_credit_item_bonus format string.
        /// </summary>
        void FillPackagesItem(ref LinearLayout item, string value, string bonus, string description)
        {
            if (item != null)
            {
                TextView valueTextView = item.FindViewById<TextView>(Resource.Id.purchase_credit_package_value);
                TextView bonusTextView = item.FindViewById<TextView>(Resource.Id.purchase_credit_package_bonus);
                TextView descriptionTextView = item.FindViewById<TextView>(Resource.Id.purchase_credit_package_description);

                string bonusTextValue = string.Format(GetString(Resource.String.purchase_credit_item_bonus), bonus);

                if (valueTextView != null)
                {
                    valueTextView.Text = value;
                }

                if (bonusTextView != null)
                {
                    if (bonus == "0")
                    {
                        bonusTextView.Visibility = ViewStates.Invisible;

                    }
                    else
                    {
                        bonusTextView.Text = bonusTextValue;
                    }
                }

                if (descriptionTextView != null)
                {
                    descriptionTextView.Text = description;
                }
            }
        }

        void ShowBuyCreditButton(bool show)
        {
            if (_buyCreditButton != null)
            {
                if (show)
                {
                    _buyCreditButton.Visibility = ViewStates.Visible;
                }
                else
                {
                    // Invisible, not Gone, so the layout does not shift when the button appears.
                    _buyCreditButton.Visibility = ViewStates.Invisible;
                }
            }
        }

        #endregion

        #region back

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            int id = item.ItemId;

            //back button of the toolbar is pressed
            if (id == Android.Resource.Id.Home)
            {
                Finish();
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        public override void OnBackPressed()
        {
            Finish();
        }

        #endregion

        #region override methods

        /// <summary>
        /// Every result reaching this activity is passed to PurchaseManager.HandleActivityResult
        /// with its request code and data; the base implementation is not called.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            _purchaseManager.HandleActivityResult(requestCode, resultCode, data);
        }

        #endregion
    }
}
