/*
 * Starts the WPF program: Main creates the App, sets Window1.xaml as its startup window, then runs
 * it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;

namespace KenKen
{
	public class App : Application
	{

		[DebuggerNonUserCode()]
		public void InitializeComponent()
		{
			this.StartupUri = new System.Uri("Window1.xaml", UriKind.Relative);
		}

		[DebuggerNonUserCode()]
		[STAThread()]
		public static void Main()
		{
			var app = new App();
			app.InitializeComponent();
			// Blocks until the application shuts down, so StartupUri must already be set by this
			// point.
			app.Run();
		}
	}

}
