/*
 * Exercises the settings wizard, a WizardForm bound to a Preferences object through BindingObject
 * and given five page controls. Most tests show it modeless and click its buttons directly,
 * reading the header label and the page's ErrorProvider. The first test runs it modally through
 * ConnectionForm.SetPreferences, using Session, whose timer hands the visible wizard to a steps
 * delegate. The first Next always leaves a start page for Namespace.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Lornerel.Dali.DaliStudio;
using Xunit;

namespace DaliStudio.Tests
{
	/// <summary>
	/// The settings wizard (job S5): WizardForm with its five pages, shown modeless where it can
	/// be, and from ConnectionForm.SetPreferences through a Timer that clicks through the dialog.
	/// </summary>
	public class WizardTests
	{
		[Fact]
		public void SetPreferencesWizardKeepsChangesOnFinishAndDropsThemOnCancel()
		{
			// Settings is static and shared with the main form tests, so the previous options are
			// restored in finally.
			UserOptions oldOptions = Settings.UserOptions;
			Settings.UserOptions = new UserOptions();
			string folder = Path.GetTempPath();
			ConnectionForm connectionForm = new ConnectionForm();
			connectionForm.DataConnection = new DataConnection();
			connectionForm.Preferences = new Preferences();
			connectionForm.Preferences.Namespace = "Old.Data";
			connectionForm.Preferences.GenerateSource = true;
			connectionForm.Preferences.Language = "C#";
			try
			{
				// Finish: every page stepped through, the changes land in the connection's
				// preferences.
				Session(connectionForm, delegate(WizardForm wizard)
				{
					// Trace with ExtendDaliObject unticked: Next goes to Namespace, Next to
					// Derive, Next jumps to Source Location (skipping Events), Next to Assembly
					// Location, and Next to the end page headed "Done!".
					Click(wizard, "nextButton");
					Find<TextBox>(wizard, "namespaceTextBox").Text = "Shop.Orders";
					Click(wizard, "nextButton");
					Find<CheckBox>(wizard, "extendDaliObjectCheckBox").Checked = false;
					Click(wizard, "nextButton");
					Find<Control>(wizard, "sourceFileNameControl").Controls["fileNameTextBox"].Text = folder;
					Click(wizard, "nextButton");
					Click(wizard, "nextButton");
					Assert.Equal("Done!", Header(wizard));
					Click(wizard, "finishButton");
				});
				Preferences finished = connectionForm.Preferences;
				Assert.Equal("Shop.Orders", finished.Namespace);
				Assert.False(finished.ExtendDaliObject);
				Assert.Equal(folder, finished.SourceOutputFolder);

				// Cancel part way leaves the preferences as they were.
				Session(connectionForm, delegate(WizardForm wizard)
				{
					Click(wizard, "nextButton");
					Find<TextBox>(wizard, "namespaceTextBox").Text = "Other";
					Click(wizard, "nextButton");
					Click(wizard, "cancelButton");
				});
				// After Cancel, the connection still holds the very object that Finish produced,
				// with its earlier namespace.
				Assert.Same(finished, connectionForm.Preferences);
				Assert.Equal("Shop.Orders", connectionForm.Preferences.Namespace);
			}
			finally
			{
				Settings.UserOptions = oldOptions;
				connectionForm.Dispose();
			}
		}

		[Fact]
		public void EventsPageIsSkippedBothWaysWhileDeriveFromDaliObjectIsUnticked()
		{
			Preferences preferences = new Preferences();
			preferences.Namespace = "Shop";
			preferences.ExtendDaliObject = false;
			using (WizardForm wizard = Wizard(preferences))
			{
				wizard.Show();
				Click(wizard, "nextButton");
				Click(wizard, "nextButton");
				// Two Nexts reach Derive from DaliObject, and with the box unticked both Next and
				// Back step over Events.
				Assert.Equal("Derive from DaliObject", Header(wizard));
				Click(wizard, "nextButton");
				Assert.Equal("Source Location", Header(wizard));
				Click(wizard, "backButton");
				Assert.Equal("Derive from DaliObject", Header(wizard));

				Find<CheckBox>(wizard, "extendDaliObjectCheckBox").Checked = true;
				// The check box writes to the bound Preferences at once, without Finish.
				Assert.True(preferences.ExtendDaliObject);
				Click(wizard, "nextButton");
				Assert.Equal("Events", Header(wizard));
				// Toggling relative to the current value keeps the assertion valid whatever the
				// default of AbortedEvent is.
				Find<CheckBox>(wizard, "abortedCheckBox").Checked = !preferences.AbortedEvent;
				Assert.Equal(Find<CheckBox>(wizard, "abortedCheckBox").Checked, preferences.AbortedEvent);
				wizard.Close();
			}
		}

		[Fact]
		public void NextStaysOnAPageThatFailsValidationAndShowsTheError()
		{
			Preferences preferences = new Preferences();
			preferences.GenerateSource = true;
			preferences.Language = "C#";
			preferences.SourceOutputFolder = "";
			using (WizardForm wizard = Wizard(preferences))
			{
				wizard.Show();
				Click(wizard, "nextButton");
				TextBox namespaceTextBox = Find<TextBox>(wizard, "namespaceTextBox");
				namespaceTextBox.Text = "1Data";
				Click(wizard, "nextButton");
				Assert.Equal("Namespace", Header(wizard));
				// A namespace that starts with a digit fails validation, so Next leaves the header
				// unchanged and sets the error text.
				Assert.Equal("The namespace must begin with a letter.", Error(namespaceTextBox));

				namespaceTextBox.Text = "Data1";
				Click(wizard, "nextButton");
				// Once the text is valid, the same Next clears the error to an empty string.
				Assert.Equal("", Error(namespaceTextBox));
				Click(wizard, "nextButton");
				Click(wizard, "nextButton");
				Assert.Equal("Source Location", Header(wizard));

				Control sourceFileNameControl = Find<Control>(wizard, "sourceFileNameControl");
				Click(wizard, "nextButton");
				Assert.Equal("Source Location", Header(wizard));
				// With GenerateSource on and SourceOutputFolder empty, the Source Location page
				// blocks Next.
				Assert.Equal("Please provide a source output path.", Error(sourceFileNameControl));

				// With source generation off the empty folder passes.
				Find<CheckBox>(wizard, "generateSourceCheckBox").Checked = false;
				Click(wizard, "nextButton");
				Assert.Equal("Assembly Location", Header(wizard));
				wizard.Close();
			}
		}

		/// <summary>
		/// The wizard as ConnectionForm.ShowPreferences builds it.
		/// </summary>
		static WizardForm Wizard(Preferences preferences)
		{
			WizardForm wizard = new WizardForm();
			wizard.BindingObject = preferences;
			wizard.EndPageHeader = "Done!";
			// The order of this array gives the header sequence that the tests assert.
			wizard.WizardControls = new IWizardPageControl[] { new NamespaceWizardPageControl(), new DaliObjectWizardPageControl(), new EventsWizardPageControl(), new SourceWizardPageControl(), new AssemblyWizardPageControl() };
			return wizard;
		}

		/// <summary>
		/// Runs SetPreferences, whose ShowDialog blocks; a timer hands the wizard to steps once
		/// it is up and closes it should the steps leave it open.
		/// </summary>
		static void Session(ConnectionForm connectionForm, Action<WizardForm> steps)
		{
			Exception failure = null;
			Timer timer = new Timer();
			timer.Interval = 100;
			timer.Tick += delegate
			{
				foreach (Form form in Application.OpenForms)
				{
					WizardForm wizard = form as WizardForm;
					if (wizard == null || !wizard.Visible)
						continue;
					// The timer is stopped first because Click calls DoEvents, which could
					// otherwise run another tick and enter steps again.
					timer.Stop();
					try { steps(wizard); }
					catch (Exception ex) { failure = ex; }
					// Closing a wizard that steps left open lets ShowDialog, and so
					// SetPreferences, return.
					if (wizard.Visible)
						wizard.Close();
					return;
				}
			};
			timer.Start();
			try { connectionForm.SetPreferences(); }
			finally { timer.Dispose(); }
			if (failure != null)
				throw new Exception("Wizard session failed", failure);
		}

		static T Find<T>(Control parent, string name) where T : Control
		{
			return (T)parent.Controls.Find(name, true)[0];
		}

		static void Click(Form wizard, string name)
		{
			Find<Button>(wizard, name).PerformClick();
			// Lets the page change and validation messages run before the caller reads the header
			// or errors.
			Application.DoEvents();
		}

		static string Header(Form wizard)
		{
			return Find<Label>(wizard, "headerLabel").Text;
		}

		/// <summary>
		/// The error the page's ErrorProvider shows beside control.
		/// </summary>
		static string Error(Control control)
		{
			Control page = control;
			// Climbs the parents to the page holding control. If no ancestor is a
			// WizardPageControl, page becomes null and the loop throws.
			while (!(page is WizardPageControl))
				page = page.Parent;
			FieldInfo field = typeof(WizardPageControl).GetField("errorProvider", BindingFlags.NonPublic | BindingFlags.Instance);
			return ((ErrorProvider)field.GetValue(page)).GetError(control);
		}
	}
}
