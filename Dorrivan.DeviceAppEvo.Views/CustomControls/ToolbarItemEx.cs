/*
 * A Xamarin.Forms toolbar item that hides itself by leaving its parent ContentPage's ToolbarItems
 * list and shows itself by re-entering it. Setting IsVisible runs a static callback that queues
 * the list change on the main thread. On show, the item goes in front of the first ToolbarItemEx
 * with a larger Position, or at the end if there is none. Position is read only at that moment, so
 * changing it alone does not move an item that is already listed.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Xamarin.Forms;

namespace Dorrivan.DeviceAppEvo.Views.CustomControls
{
    public class ToolbarItemEx : ToolbarItem
    {
        #region Static Members

        /// <summary>
        /// Defaults to visible. The changed callback is the only place where this value touches the
        /// page's toolbar, and the two-way mode lets changes flow back to a bound source.
        /// </summary>
        public static readonly BindableProperty IsVisibleProperty = BindableProperty.Create("IsVisible", // Property name (string)
                                                                                            typeof(Boolean), // Property type
                                                                                            typeof(ToolbarItemEx), // Declaring type
                                                                                            true, // Default value
                                                                                            BindingMode.TwoWay,
                                                                                            null,
                                                                                            new BindableProperty.BindingPropertyChangedDelegate(ToolbarItemEx.OnIsVisibleChanged));

        /// <summary>
        /// Used only to order items when one is re-inserted. Plain ToolbarItem entries in the list
        /// are never compared.
        /// </summary>
        public static readonly BindableProperty PositionProperty = BindableProperty.Create("Position", // Property name (string)
                                                                                           typeof(Int32), // Property type
                                                                                           typeof(ToolbarItemEx), // Declaring type
                                                                                           0, // Default value
                                                                                           BindingMode.OneWay,
                                                                                           null);
        #endregion

        #region Properties
        /// <summary>
        /// This gets or sets a value indicating whether this <see cref="ToolbarItemEx"/> is visible in the toolbar.
        /// </summary>
        public Boolean IsVisible
        {
            get
            {
                return (Boolean)GetValue(IsVisibleProperty);
            }
            set
            {
                SetValue(IsVisibleProperty, value);
            }
        }

        /// <summary>
        /// This gets or sets a value indicating the position of the toolbar item in the toolbar.
        /// </summary>
        public Int32 Position
        {
            get
            {
                return (Int32)GetValue(PositionProperty);
            }
            set
            {
                SetValue(PositionProperty, value);
            }
        }
        #endregion

        #region Computed Properties
        /// <summary>
        /// This gets the parent page.
        /// </summary>
        public ContentPage ParentPage => Parent as ContentPage;
        #endregion

        #region Event Handlers
        private static void OnIsVisibleChanged(BindableObject bindable, Object oldvalue, Object newvalue)
        {
            ToolbarItemEx item = bindable as ToolbarItemEx;
            Boolean newVisible = (Boolean)newvalue;
            // With no ContentPage parent, for example before the item is attached to a page, the
            // new value is still stored, but the toolbar is left as it is.
            if (item?.ParentPage == null)
            {
                return;
            }

            // The list reference is taken now, but it is changed later, when the main-thread queue
            // runs the lambda.
            IList<ToolbarItem> items = item.ParentPage.ToolbarItems;
            Device.BeginInvokeOnMainThread(() =>
                {
                    // The Contains checks make repeated sets of the same value harmless: the item
                    // is never added twice or removed when absent.
                    if (newVisible && !items.Contains(item))
                    {
                        Int32 index = GetInsertIndex(item, items);
                        items.Insert(index, item);
                    }
                    else if (!newVisible && items.Contains(item))
                    {
                        items.Remove(item);
                    }
                }
            );
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Example: with listed positions 1, 3, 5, an item with Position 4 gets the index of the
        /// Position 5 item, which is 2. An item with Position 6 gets Count, which is 3, and is
        /// appended.
        /// </summary>
        private static Int32 GetInsertIndex(ToolbarItemEx itemToInsert, IList<ToolbarItem> items)
        {
            ToolbarItemEx nextPositionitem = GetNextPositionItem(itemToInsert, items);
            if (nextPositionitem != null)
            {
                return items.IndexOf(nextPositionitem);
            }

            return items.Count;
        }

        private static ToolbarItemEx GetNextPositionItem(ToolbarItemEx itemToInsert, IList<ToolbarItem> items)
        {
            return items.FirstOrDefault(item =>
                {
                    ToolbarItemEx toolbarItem = item as ToolbarItemEx;
                    // The comparison is strict, so an item whose Position equals an existing one
                    // goes after it. The first match in list order wins.
                    return toolbarItem != null && toolbarItem.Position > itemToInsert.Position;
                }
            ) as ToolbarItemEx;
        }
        #endregion
    }
}
