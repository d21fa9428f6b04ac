/*
 * Runs the installer's Install and then its Uninstall in a Mono child process whose registry lives
 * under a fresh temp folder. The test then reads the registry files that child left on disk to see
 * what each call wrote or removed. RunInstaller writes and runs the script, and Value reads one
 * value out of a key folder. The single test chains them: Install must set the folders key's
 * default value and a trial key, and Uninstall must drop the folders key but keep the trial key.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace Lornerel.Dali.Tests.Ds
{
	public class InstallerTests
	{
		// Mono's installutil never sets Installer.Context and calls Install for /u as well, so a
		// child process (Mono's csharp) drives the installer as .NET's installutil does, with HOME
		// and MONO_REGISTRY_PATH in a throwaway folder; this test process never sees that registry.
		static void RunInstaller(string dir, string call)
		{
			string script = Path.Combine(dir, "run.cs");
			File.WriteAllText(script,
				"var key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(\"SOFTWARE\");\n" +
				"key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(\"SOFTWARE\");\n" +
				"var installer = new Lornerel.Dali.Installer();\n" +
				"installer.Context = new System.Configuration.Install.InstallContext();\n" +
				"installer.Context.Parameters[\"AssemblyPath\"] = @\"" + Path.Combine(dir, "Dali.dll") + "\";\n" +
				"installer.Context.Parameters[\"EXPDAYS\"] = \"30\";\n" +
				"installer." + call + "(new System.Collections.Hashtable());\n");
			// The -r options give the script System.Configuration.Install and the copied Dali.dll
			// as references. HOME decides where the CurrentUser hive is stored and
			// MONO_REGISTRY_PATH where LocalMachine is stored, which is why the test's two key
			// paths start at dir/.mono and at dir/machine.
			ProcessStartInfo psi = new ProcessStartInfo("csharp", "-r:System.Configuration.Install -r:\"" + Path.Combine(dir, "Dali.dll") + "\" \"" + script + "\"");
			psi.UseShellExecute = false;
			psi.RedirectStandardOutput = psi.RedirectStandardError = true;
			psi.WorkingDirectory = dir;
			psi.EnvironmentVariables["HOME"] = dir;
			psi.EnvironmentVariables["MONO_REGISTRY_PATH"] = Path.Combine(dir, "machine");
			using (Process p = Process.Start(psi))
			{
				string output = p.StandardOutput.ReadToEnd() + p.StandardError.ReadToEnd();
				p.WaitForExit();
				// A non-zero exit code, or the word Exception anywhere in the combined output,
				// fails the test, and the output becomes the failure message.
				Assert.True(p.ExitCode == 0 && !output.Contains("Exception"), output);
			}
		}

		/// <summary>
		/// Each key is a folder holding values.xml, and a value is picked by its name attribute.
		/// Returns null when the key has no such file or no matching value.
		/// </summary>
		static string Value(string keyDir, string name)
		{
			string file = Path.Combine(keyDir, "values.xml");
			if (!File.Exists(file))
				return null;
			XElement value = XDocument.Load(file).Root.Elements("value").FirstOrDefault(v => (string)v.Attribute("name") == name);
			return value == null ? null : value.Value;
		}

		[Fact]
		public void InstallWritesFolderAndTrialUninstallRemovesFolder()
		{
			string dir = Path.Combine(Path.GetTempPath(), "dali-install-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			try
			{
				File.Copy(typeof(Installer).Assembly.Location, Path.Combine(dir, "Dali.dll"));
				string folders = Path.Combine(dir, "machine", "LocalMachine", "software", "microsoft", ".netframework", "assemblyfolders", "lornerel technologies");
				string trial = Path.Combine(dir, ".mono", "registry", "CurrentUser", "software", "lornerel technologies", "dali professional edition 2.0");

				RunInstaller(dir, "Install");
				// The value named "" is the key's default, and Install must set it to the folder
				// the DLL was copied to.
				Assert.Equal(dir, Value(folders, ""));
				Assert.False(string.IsNullOrEmpty(Value(trial, "Trial Key")));

				RunInstaller(dir, "Uninstall");
				Assert.False(Directory.Exists(folders));
				Assert.NotNull(Value(trial, "Trial Key"));
				Assert.False(TrialSettings.IsGood());
			}
			finally
			{
				Directory.Delete(dir, true);
			}
		}
	}
}
