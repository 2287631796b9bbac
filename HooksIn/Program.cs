/*
 * Registers the payment add-in's hooks in the Store Operations registry so the point-of-sale
 * software loads it. Main reads two optional flags from the command line and stops running POS and
 * Manager processes. It then walks down HKLM\SOFTWARE\Microsoft\Retail Management System\Store
 * Operations\Hooks and scans the numbered hook subkeys, using IsHookIn to find captions already
 * written by this add-in. HookIn appends each missing hook after the existing ones, and Main then
 * writes the new total back to Count. Running the program again adds nothing new, because the
 * captions HookIn writes are the ones IsHookIn looks for.
 */
using System;
using Microsoft.Win32;

namespace HooksIn
{
	static class Program
	{
		/// <summary>
		/// Used only for the Add Ins subkey name; the hook captions repeat this text as a literal,
		/// so changing it here does not change the captions.
		/// </summary>
		const string progname = "RMS Payment Addin";
        /// <summary>
        /// Prefix of each hook's ObjectName, which is followed by the enum member name, e.g.
        /// "RMSPaymentAddin.TenderEnd".
        /// </summary>
        const string dllName = "RMSPaymentAddin";

		/// <summary>
		/// The numeric value of each member is written to the registry as HookType, so reordering
		/// or inserting members changes what gets registered; TenderEnd is 15.
		/// </summary>
		enum HookType
		{
			PostTransaction = 0,
			PrintReceipt, // = 1 etc
			TenderBegin,
			ExportAccounting,
			AddItem,
			RefreshDisplay,
			InitializeTransaction,
			StartPOS,
			QuitPOS,
			SavePurchaseOrder,
			SaveSupplier,
			SaveCustomer,
			StartManager,
			QuitManager,
			SaveItem,
            TenderEnd,
		}

		[STAThread]
		static void Main(string[] args)
		{
            bool bGivex = false;
            bool bShowMessage = true;

            // With two arguments, the second enables Givex and a first argument of "Q" suppresses
            // the final message box. With one argument that argument is tested for both, so
            // "Givex" alone enables Givex and still shows the message.
            if (args.Length > 1)
            {
                try
                {
                    bGivex = (args[1] == "Givex");
                    bShowMessage = (args[0] != "Q");
                }
                catch { }
            }
            else if (args.Length > 0)
            {
                try
                {
                    bGivex = (args[0] == "Givex");
                    bShowMessage = (args[0] != "Q");
                }
                catch { }
            }

            // kill manager or POS if running
            bool killed = false;
            // Only the first matching process of each name is killed, and the program waits until
            // it has exited.
            System.Diagnostics.Process[] processes = 
                System.Diagnostics.Process.GetProcessesByName("SOPOSUSER");
            if (processes.Length > 0)
            {
                processes = System.Diagnostics.Process.GetProcessesByName("SOPOSUSER");
                if (processes.Length > 0)
                {
                    processes[0].Kill();
                    processes[0].WaitForExit();
                    killed = true;
                }
            }

            processes = System.Diagnostics.Process.GetProcessesByName("SOMANAGER");
            if (processes.Length > 0)
            {
                processes = System.Diagnostics.Process.GetProcessesByName("SOMANAGER");
                if (processes.Length > 0)
                {
                    processes[0].Kill();
                    processes[0].WaitForExit();
                    killed = true;
                }
            }

            if (killed)
            {
                // Gives the killed processes time to finish shutting down before the registry is
                // changed.
                System.Threading.Thread.Sleep(2500);
            }

			RegistryKey hkSOFTWARE = Registry.LocalMachine.OpenSubKey("SOFTWARE");
            if (hkSOFTWARE == null)
			{
				System.Windows.Forms.MessageBox.Show("There appears to be a serious problem in the registry. Cannot load registry settings.");
				return;
			}

			hkSOFTWARE = hkSOFTWARE.OpenSubKey("Microsoft");
            if (hkSOFTWARE == null)
			{
				System.Windows.Forms.MessageBox.Show("There appears to be a problem in the registry. Cannot load registry settings. (Microsoft)");
				return;
			}

            // Opens this key writable to create "Add Ins\RMS Payment Addin". Any failure here,
            // such as no write access or a missing key, is ignored, and the read-only walk below
            // still runs.
            try
            {
                RegistryKey hkOP = hkSOFTWARE.OpenSubKey("Retail Management System", true);
                hkOP.CreateSubKey("Add Ins").CreateSubKey(progname);
            }
            catch
            {
            }

            hkSOFTWARE = hkSOFTWARE.OpenSubKey("Retail Management System");
			if (hkSOFTWARE == null)
			{
				System.Windows.Forms.MessageBox.Show("There appears to be a problem in the registry. Cannot load registry settings. (Retail Management System)");
				return;
			}

			hkSOFTWARE = hkSOFTWARE.OpenSubKey("Store Operations");
			if (hkSOFTWARE == null)
			{
				System.Windows.Forms.MessageBox.Show("There appears to be a problem in the registry. Cannot load registry settings. (Store Operations)");
				return;
			}

	        // Opened writable because HookIn creates subkeys under it and Count is rewritten at
	        // the end.
	        RegistryKey hkHooks = hkSOFTWARE.OpenSubKey("Hooks", true);
			if (hkHooks == null)
			{
				System.Windows.Forms.MessageBox.Show("There appears to be a problem in the registry. Cannot load registry settings. (Hooks)");
				return;
			}
            // Count is stored as a string. A missing value gives null, which Convert.ToInt32 turns
            // into 0, while non-numeric text throws.
            int iHooks = Convert.ToInt32((string) hkHooks.GetValue("Count"));

	        bool bTenderEndHookedIn = false;
            bool bStartPOSHookedIn = false;
            bool bPrintReceiptHookedIn = false;
            bool bTenderBeginHookedIn = false;

            for (int i = 0; i < iHooks; i++)
			{
                // Hook subkeys are named by zero-padded index, e.g. 7 becomes "007". PadLeft never
                // truncates, so index 1000 stays "1000".
                string sFullKey = i.ToString().PadLeft(3, '0');
                string sCaption = (string) hkHooks.OpenSubKey(sFullKey).GetValue("Caption");

                if (IsHookIn(sCaption, HookType.TenderEnd))
                {
                    bTenderEndHookedIn = true;
                }
                else if (IsHookIn(sCaption, HookType.StartPOS))
                {
                    bStartPOSHookedIn = true;
                }
                else if (IsHookIn(sCaption, HookType.PrintReceipt))
                {
                    bPrintReceiptHookedIn = true;
                }
                else if (IsHookIn(sCaption, HookType.TenderBegin))
                {
                    bTenderBeginHookedIn = true;
                }
			}

            if (!bTenderEndHookedIn)
            {
                // The post-increment passes the current count as the new key and then advances it.
                // With Count "5" and no hooks present and no Givex, the keys 005, 006 and 007 are
                // created and Count becomes "8".
                HookIn(hkHooks, HookType.TenderEnd, iHooks++);
            }

            if (!bStartPOSHookedIn)
            {
                HookIn(hkHooks, HookType.StartPOS, iHooks++);
            }

            if (!bPrintReceiptHookedIn)
            {
                HookIn(hkHooks, HookType.PrintReceipt, iHooks++);
            }

            // The Tender Begin hook is added only when the Givex flag was given.
            if (bGivex && !bTenderBeginHookedIn)
            {
                HookIn(hkHooks, HookType.TenderBegin, iHooks++);
            }

            // Written only after all new subkeys exist, so Count never points past a key this run
            // failed to create.
            hkHooks.SetValue("Count", iHooks.ToString());
            if (bShowMessage)
            {
                System.Windows.Forms.MessageBox.Show("RMS Registry Hooks Added");
            }

		}

        /// <summary>
        /// Maps the hook type to its display name and does a case-sensitive, exact match against
        /// the caption format HookIn writes. A null caption simply compares false.
        /// </summary>
        static bool IsHookIn(string sCap, HookType hType)
        {
            string sHookName = "";
            switch (hType)
            {
                case HookType.PostTransaction:
                    sHookName = "Post Transaction";
                    break;
                case HookType.PrintReceipt:
                    sHookName = "Print Receipt";
                    break;
                case HookType.TenderBegin:
                    sHookName = "Tender Begin";
                    break;
                case HookType.ExportAccounting:
                    sHookName = "Export Accounting";
                    break;
                case HookType.AddItem:
                    sHookName = "Add Item";
                    break;
                case HookType.RefreshDisplay:
                    sHookName = "Refresh Display";
                    break;
                case HookType.InitializeTransaction:
                    sHookName = "Initialize Transaction";
                    break;
                case HookType.StartPOS:
                    sHookName = "Start POS";
                    break;
                case HookType.QuitPOS:
                    sHookName = "Quit POS";
                    break;
                case HookType.SavePurchaseOrder:
                    sHookName = "Save Purchase Order";
                    break;
                case HookType.SaveSupplier:
                    sHookName = "Save Supplier";
                    break;
                case HookType.SaveCustomer:
                    sHookName = "Save Customer";
                    break;
                case HookType.StartManager:
                    sHookName = "Start Manager";
                    break;
                case HookType.QuitManager:
                    sHookName = "Quit Manager";
                    break;
                case HookType.SaveItem:
                    sHookName = "Save Item";
                    break;
                case HookType.TenderEnd:
                    sHookName = "Tender End";
                    break;
            }

            return (sCap == ("RMS Payment Addin: " + sHookName));
        }

		/// <summary>
		/// CreateSubKey opens the key if it already exists, so any values already under that index
		/// are overwritten.
		/// </summary>
		private static void HookIn(RegistryKey hKey, HookType hType, int HookNumber)
		{
			string sFullKey = HookNumber.ToString().PadLeft(3, '0');
			RegistryKey newPath = hKey.CreateSubKey(sFullKey);

			string sHookName  = "";
			// The default is "1". The save hooks below use "5" and Start/Quit Manager use "4"; the
			// values are written as given.
			string sParameter = "1";

			switch (hType)
			{
				case HookType.PostTransaction:
					sHookName = "Post Transaction";
					break;
				case HookType.PrintReceipt:
					sHookName = "Print Receipt";
					break;
				case HookType.TenderBegin:
					sHookName = "Tender Begin";
					break;
				case HookType.ExportAccounting:
					sHookName = "Export Accounting";
					break;
				case HookType.AddItem:
					sHookName  = "Add Item";
					break;
				case HookType.RefreshDisplay:
					sHookName = "Refresh Display";
					break;
				case HookType.InitializeTransaction:
					sHookName = "Initialize Transaction";
					break;
				case HookType.StartPOS:
					sHookName = "Start POS";
					break;
				case HookType.QuitPOS:
					sHookName = "Quit POS";
					break;
				case HookType.SavePurchaseOrder:
					sHookName = "Save Purchase Order";
                    sParameter = "5";
					break;
				case HookType.SaveSupplier:
					sHookName = "Save Supplier";
                    sParameter = "5";
					break;
				case HookType.SaveCustomer:
					sHookName = "Save Customer";
                    sParameter = "5";
					break;
				case HookType.StartManager:
					sHookName = "Start Manager";
					sParameter = "4";
					break;
				case HookType.QuitManager:
					sHookName = "Quit Manager";
					sParameter = "4";
					break;
				case HookType.SaveItem:
					sHookName = "Save Item";
					sParameter = "5";
					break;
                case HookType.TenderEnd:
                    {
                        sHookName = "Tender End";
                        break;
                    }
			}

			// This caption must stay in the exact form IsHookIn compares against, or reruns will
			// add duplicate hooks.
			newPath.SetValue("Caption", "RMS Payment Addin: " + sHookName);
			newPath.SetValue("Description", "RMS Payment Addin: " + sHookName);
			// Stored as the enum's integer in text form, e.g. "15" for TenderEnd.
			newPath.SetValue("HookType", ((int)hType).ToString());
			newPath.SetValue("ObjectName", dllName + "." + hType.ToString());
			newPath.SetValue("Parameter", sParameter);
		}
	}
}
