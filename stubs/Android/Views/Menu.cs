// Stand-in for Android.Views.IMenu, IMenuItem and MenuInflater: menus read from the app's Resources/menu/<name>.xml,
// kept as plain lists of items (nothing is drawn).
using System.Collections.Generic;
using System.Xml.Linq;
using Android.Content;
using Android.Host;

namespace Android.Views
{
    public interface IMenuItem
    {
        int ItemId { get; }
        Java.Lang.ICharSequence TitleFormatted { get; }
    }

    public interface IMenu
    {
        int Size();
        IMenuItem GetItem(int index);
        IMenuItem Add(int groupId, int itemId, int order, string title);
    }

    /// <summary>The menu object behind IMenu (Android's MenuBuilder); the host may build one too.</summary>
    public class HostMenu : Java.Lang.Object, IMenu
    {
        readonly List<IMenuItem> _items = new List<IMenuItem>();
        public int Size() => _items.Count;
        public IMenuItem GetItem(int index) => _items[index];
        public IMenuItem Add(int groupId, int itemId, int order, string title) { var item = new HostMenuItem(itemId, title); _items.Add(item); return item; }
    }

    /// <summary>A menu item (e.g. the toolbar's Home item, id Android.Resource.Id.Home, for OnOptionsItemSelected).</summary>
    public class HostMenuItem : Java.Lang.Object, IMenuItem
    {
        public HostMenuItem(int itemId, string title = null) { ItemId = itemId; Title = title; }
        public int ItemId { get; }
        public string Title { get; }
        public Java.Lang.ICharSequence TitleFormatted => Title == null ? null : new Java.Lang.String(Title);
    }

    public class MenuInflater : Java.Lang.Object
    {
        public MenuInflater(Context context) { }

        public void Inflate(int menuRes, IMenu menu)
        {
            var name = AppResources.NameOf(menuRes);
            if (name == null || !name.StartsWith("menu/")) throw new InflateException("Resource ID #0x" + menuRes.ToString("x") + " is not a menu");
            foreach (var e in XDocument.Load(AppResources.Xml("menu", name.Substring(5))).Root.Elements())
            {
                if (e.Name.LocalName != "item") continue;
                var attrs = new Android.Util.XmlAttributeSet(e);
                var id = attrs.GetAttributeValue(Android.Util.XmlAttributeSet.AndroidNs, "id");
                menu.Add(0, id == null ? 0 : AppResources.IdOf("id", id.Substring(id.IndexOf('/') + 1)), 0, attrs.AndroidAttr("title"));
            }
        }
    }
}
