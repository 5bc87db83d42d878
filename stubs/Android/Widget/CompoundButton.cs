// Stand-in for Android.Widget.CompoundButton, CheckBox, RadioButton, ToggleButton and RadioGroup: checked state,
// CheckedChange events, tap toggles, and one checked button per radio group.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public abstract class CompoundButton : Button
    {
        bool _checked;

        protected CompoundButton(Context context) : base(context) { }
        protected CompoundButton(Context context, IAttributeSet attrs) : base(context, attrs) { }

        internal RadioGroup Group;

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        public bool Checked
        {
            get => _checked;
            set
            {
                if (_checked == value) return;
                _checked = value;
                CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
                Group?.ChildChecked(this);
            }
        }

        public virtual void Toggle() => Checked = !Checked;

        public override bool PerformClick()
        {
            Toggle();
            base.PerformClick();
            // Always true in this stub, while Android returns whether a click listener ran.
            return true;
        }

        protected internal override IEnumerable<string> HostState()
        {
            yield return Checked ? "checked" : "unchecked";
            foreach (var s in base.HostState()) yield return s;
        }

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(bool isChecked) { IsChecked = isChecked; }
            public bool IsChecked { get; }
        }
    }

    public class CheckBox : CompoundButton
    {
        public CheckBox(Context context) : base(context) { }
        public CheckBox(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class ToggleButton : CompoundButton
    {
        public ToggleButton(Context context) : base(context) { }
        public ToggleButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class RadioButton : CompoundButton
    {
        public RadioButton(Context context) : base(context) { }
        public RadioButton(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public override void Toggle() { if (!Checked) base.Toggle(); }
    }

    public class RadioGroup : LinearLayout
    {
        bool _protect;

        public RadioGroup(Context context) : base(context) { }
        public RadioGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public int CheckedRadioButtonId { get; private set; } = NoId;

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        public void Check(int id)
        {
            if (id != NoId && id == CheckedRadioButtonId) return;
            SetChecked(CheckedRadioButtonId, false);
            SetChecked(id, true);
            SetCheckedId(id);
        }

        public void ClearCheck() => Check(NoId);

        void SetChecked(int id, bool value)
        {
            if (id == NoId || FindViewById(id) is not RadioButton rb) return;
            _protect = true;
            rb.Checked = value;
            _protect = false;
        }

        void SetCheckedId(int id)
        {
            CheckedRadioButtonId = id;
            CheckedChange?.Invoke(this, new CheckedChangeEventArgs(id));
        }

        internal void ChildChecked(CompoundButton button)
        {
            if (_protect || !button.Checked) return;
            SetChecked(CheckedRadioButtonId, false);
            SetCheckedId(button.Id);
        }

        private protected override void OnChildAdded(View child)
        {
            if (child is not RadioButton rb) return;
            if (rb.Id == NoId) rb.Id = GenerateViewId();
            rb.Group = this;
            if (rb.Checked) ChildChecked(rb);
        }

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(int checkedId) { CheckedId = checkedId; }
            public int CheckedId { get; }
        }
    }
}
