using System;
using System.Data;
using System.Web.UI.WebControls;

namespace Lornerel.Dali
{
    /// <summary>
    /// Internal helper class that provides access to Web Control values.
    /// </summary>
    internal class WebControlUtil
    {
        /// <summary>
        /// Sets a value to the specified control.
        /// </summary>
        /// <param name="control">The control to set a value to.</param>
        /// <param name="value">The value to set to the control.</param>
        internal static void SetValue(WebControl control, object value)
        {
            // Test order matters only where types share a base class. RadioButton derives from
            // CheckBox, so it takes the CheckBox branch. DropDownList, ListBox, RadioButtonList
            // and CheckBoxList all end in the ListControl branch. Any control type not listed here
            // throws rather than being silently skipped.
            if (control is Label)
            {
                WebControlUtil.SetValue((Label)control, value);
            }
            else if (control is TextBox)
            {
                WebControlUtil.SetValue((TextBox)control, value);
            }
            else if (control is CheckBox)
            {
                WebControlUtil.SetValue((CheckBox)control, value);
            }
            else if (control is Calendar)
            {
                WebControlUtil.SetValue((Calendar)control, value);
            }
            else if (control is ListControl)
            {
                WebControlUtil.SetValue((ListControl)control, value);
            }
            else
            {
                throw new UnsupportedWebControlException(control);
            }
        }

        /// <summary>
        /// Sets a value to the Label control.
        /// </summary>
        /// <param name="label">The label control to set a value to.</param>
        /// <param name="value">The value to set to the control.</param>
        internal static void SetValue(Label label, object value)
        {
            if (value != null)
            {
                // Conversion uses the current culture, so dates and decimals render in the format
                // of the thread handling the request. DBNull becomes an empty string, the same as
                // null.
                label.Text = Convert.ToString(value);
            }
            else
            {
                label.Text = System.String.Empty;
            }
        }

        /// <summary>
        /// Sets a value to the TextBox control.
        /// </summary>
        /// <param name="textBox">The TextBox control to set a value to.</param>
        /// <param name="value">The value to set to the control.</param>
        internal static void SetValue(TextBox textBox, object value)
        {
            if (value != null)
            {
                // Same conversion as the label. The text a user edits back must parse under the
                // same culture when the record is saved.
                textBox.Text = Convert.ToString(value);
            }
            else
            {
                textBox.Text = System.String.Empty;
            }
        }

        /// <summary>
        /// Sets a value to the CheckBox control.
        /// </summary>
        /// <param name="checkBox">The CheckBox control to set a value to.</param>
        /// <param name="value">The value to set to the control.</param>
        internal static void SetValue(CheckBox checkBox, object value)
        {
            if (value != null)
            {
                // A string only converts if it reads "True" or "False" in any case; "1" or "yes"
                // throws FormatException. Numbers convert as non-zero to true, so 0 gives false
                // and 5 gives true.
                checkBox.Checked = Convert.ToBoolean(value);
            }
            else
            {
                checkBox.Checked = false;
            }
        }

        /// <summary>
        /// Sets a value to the Calendar control.
        /// </summary>
        /// <param name="calendar">The Calendar control to set a value to.</param>
        /// <param name="value">The value to set to the control.</param>
        internal static void SetValue(Calendar calendar, object value)
        {
            if (value != null)
            {
                calendar.SelectedDate = Convert.ToDateTime(value);
            }
            else
            {
                // A null value selects today's date rather than clearing the selection, so writing
                // a null and reading it back returns today, not null.
                calendar.SelectedDate = System.DateTime.Today;
            }
        }

        /// <summary>
        /// Sets a value to the ListControl control.
        /// </summary>
        /// <param name="listControl">The ListControl control to set a value to.</param>
        /// <param name="value">The value to set to the control.</param>
        internal static void SetValue(ListControl listControl, object value)
        {
            if (value != null)
            {
                // Assigning SelectedValue selects the item whose Value matches the text. If no
                // item matches, the setter throws ArgumentOutOfRangeException, so the list must
                // already hold its items before a record is bound.
                listControl.SelectedValue = Convert.ToString(value);
            }
            else
            {
                // An index of -1 clears the selection, so a later read returns an empty string.
                listControl.SelectedIndex = -1;
            }
        }

        /// <summary>
        /// Returns the value from the specified control.
        /// </summary>
        /// <param name="control">The control to get value from.</param>
        /// <returns>The value from the control.</returns>
        internal static object GetValue(WebControl control)
        {
            // The dispatch order matches SetValue, so a control reads back through the same branch
            // it was written with.
            if (control is Label)
            {
                return WebControlUtil.GetValue((Label)control);
            }
            else if (control is TextBox)
            {
                return WebControlUtil.GetValue((TextBox)control);
            }
            else if (control is CheckBox)
            {
                return WebControlUtil.GetValue((CheckBox)control);
            }
            else if (control is Calendar)
            {
                return WebControlUtil.GetValue((Calendar)control);
            }
            else if (control is ListControl)
            {
                return WebControlUtil.GetValue((ListControl)control);
            }
            else
            {
                // The same exception as SetValue, so both directions reject exactly the same set
                // of controls.
                throw new UnsupportedWebControlException(control);
            }
        }

        /// <summary>
        /// Returns the value from the Label control.
        /// </summary>
        /// <param name="label">The Label control to get value from.</param>
        /// <returns>The value from the Label control.</returns>
        internal static string GetValue(Label label)
        {
            return label.Text;
        }

        /// <summary>
        /// Returns the value from the TextBox control.
        /// </summary>
        /// <param name="textBox">The TextBox control to get value from.</param>
        /// <returns>The value from the TextBox control.</returns>
        internal static string GetValue(TextBox textBox)
        {
            return textBox.Text;
        }

        /// <summary>
        /// Returns the value from the CheckBox control.
        /// </summary>
        /// <param name="checkBox">The CheckBox control to get value from.</param>
        /// <returns>The value from the CheckBox control.</returns>
        internal static bool GetValue(CheckBox checkBox)
        {
            return checkBox.Checked;
        }

        /// <summary>
        /// Returns the value from the Calendar control.
        /// </summary>
        /// <param name="calendar">The Calendar control to get value from.</param>
        /// <returns>The value from the Calendar control.</returns>
        internal static DateTime GetValue(Calendar calendar)
        {
            // When no date has been selected, this returns DateTime.MinValue, not null.
            return calendar.SelectedDate;
        }

        /// <summary>
        /// Returns the value from the ListControl control.
        /// </summary>
        /// <param name="listControl">The ListControl control to get value from.</param>
        /// <returns>The value from the ListControl control.</returns>
        internal static string GetValue(ListControl listControl)
        {
            // This returns an empty string when nothing is selected, never null.
            return listControl.SelectedValue;
        }
    }
}
