/*
 * Collects factories for menu entries; MenuItems returns a copy, so later registrations leave an
 * earlier result unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Rendaro.Frontend
{
    public class MenuItemRegistrar
    {
        private readonly List<Func<UIElement>> _menuItems = new List<Func<UIElement>>();

        public IEnumerable<Func<UIElement>> MenuItems
        {
            get { return _menuItems.ToList(); }
        }

        public void RegisterItem(Func<UIElement> menuItem)
        {
            _menuItems.Add(menuItem);
        }
    }
}
