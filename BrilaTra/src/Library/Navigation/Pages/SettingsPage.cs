/*
 * Settings page; opening contact always pushes the shared contact page with settings as its back
 * target, so GoBack returns here.
 */
using System;
using SilentiumApps.Xamarin.Base.Base;
using BrilaTra.Support;

namespace BrilaTra.Library.Navigation.Pages { 
	public class SettingsPage : BasePage { 
		public SettingsPage() : base() {
            this.CurrentView = ViewContainer.Instance.Settings;
		}

        public override void GoContact(PageArgs args = null, bool fromMenu = false) {
            this.Delegate.ChangePage(PageContainer.Instance.Contact, args, this);
        }
    } 
}
