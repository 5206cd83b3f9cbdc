/*
 * Drives the activation steps of the wizard in MainForm and carries out the license operations
 * behind them. Page switches and the Next button are handled through the form: each call to
 * SetNextPage, SetCustomNextAction or ResetNextButton replaces the previous Next handler. Every
 * license call opens its own ProductManager over the program's root and data folders and disposes
 * it when done. All product lookups and changes use the fixed client name together with the
 * product data passed to the constructor.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using Soldevio.Data;

namespace ActionMan.Gui
{
    public class ActivationWrapper
    {
        #region Fields

        private const string _clientName = "AddonInstaller";
        private readonly MainForm _form;
        /// <summary>
        /// The start page is built on first use and then shared, so Retry after an error returns to
        /// the same page instance.
        /// </summary>
        private readonly Lazy<IControlable> _startPage;
        private readonly LicenseProductInfo _info;
        private readonly string _rootPath = ProgramLib.RootFolder;
        private readonly string _dataPath = ProgramLib.DataFolder;
        
        #endregion
        
        #region Constructor

        public ActivationWrapper(MainForm form, LicenseProductInfo licenseInfo)
        {
            _form = form;
            _info = licenseInfo;
            _startPage = new Lazy<IControlable>(() => new ActivationStartPage(this));
        }

        #endregion

        #region Public

        /// <summary>
        /// Logs the exception only when one is given, then shows the error page and turns Next into
        /// Retry, which restores the label and goes back to the start page.
        /// </summary>
        public void OnError(Exception exception)
        {
            if (exception != null)
            {
                ProgramLib.LogLine("Activation error: " + exception);
            }

            SwitchPageTo(new InfoPage(Localizer.Localize("activationError")));
            _form.SetButtonText(Button.Next, Localizer.Localize("Retry"));
            SetNextPage(() =>
                 {
                     _form.SetButtonText(Button.Next, Localizer.Localize("Next"));
                     return _startPage.Value;
                 });
            EnableNextButton();
        }

        public void OnSuccess()
        {
            SwitchPageTo(new InfoPage(Localizer.Localize("activationSuccess")));
            ResetNextButton();
        }

        public void DisableNextButton()
        {
            _form.DisableButton(Button.Next);
        }

        public void EnableNextButton()
        {
            _form.EnableButton(Button.Next);
        }

        public void SwitchPageTo(UserControl page)
        {
            _form.ReplaceControl(page);
        }

        /// <summary>
        /// The page and its arguments are produced only when Next is clicked, not when the handler
        /// is set; a null argsFn passes null to HandleControl.
        /// </summary>
        public void SetNextPage(System.Func<IControlable> pageFn, System.Func<object> argsFn = null)
        {
            _form.ButtonNextEventHandler = (s, e) =>
                {
                    var next = pageFn();
                    SwitchPageTo(next.HandleControl(argsFn?.Invoke()));
                };
        }

        public void SetCustomNextAction(Action action)
        {
            _form.ButtonNextEventHandler = (s, e) => action();
        }

        /// <summary>
        /// Removes any Next action set here but leaves the button enabled.
        /// </summary>
        public void ResetNextButton()
        {
            _form.ButtonNextEventHandler = null;
            EnableNextButton();
        }

        #endregion

        #region Internal

        /// <summary>
        /// Shows Cancel and Next, then opens the start page with no arguments.
        /// </summary>
        internal void StartActivation()
        {
            _form.ShowButton(Button.Cancel);
            _form.ShowButton(Button.Next);
            SwitchPageTo(_startPage.Value.HandleControl(null));
        }

        internal void SetLicenseNumber(string licNumber)
        {
            // The manager is disposed at the end of the using block, so no license state stays
            // open between calls.
            using (var mgr = ProductManager.Create(_rootPath, _dataPath))
            {
                mgr.SetLicenseNumber(_clientName, _info.ProductId, licNumber);
            }
        }

        internal void ActivateOffline(string activationCode)
        {
            using (var mgr = ProductManager.Create(_rootPath, _dataPath))
            {
                // Searches only this client's products and takes the first one whose ID matches
                // the configured product.
                var product = mgr.GetProductsByClient(_clientName).FirstOrDefault(x => x.ProdID == (long)_info.ProductId);
                mgr.Activate(product, activationCode);
            }
        }

        internal void ActivateOnline()
        {
            var info = new ActExInfo(Localizer.Language);
            try
            {
                using (var mgr = ProductManager.Create(_rootPath, _dataPath))
                {
                    // COM errors from online activation are caught and dropped, so this method
                    // returns normally on them; other exception types still propagate.
                    mgr.Activate(_clientName, _info.ProductId, info, Localizer.Language, "", "", "");
                }
            }
            catch (COMException)
            {
            }
        }

        /// <summary>
        /// Any exception, including failure to create the manager, is reported as not activated.
        /// </summary>
        internal bool IsActivated()
        {
            try
            {
                using (var mgr = ProductManager.Create(_rootPath, _dataPath))
                {
                    return mgr.IsActivated(_clientName, _info.ProductId);
                }
            }
            catch
            {
                return false;
            }
        }

        internal void CreateProduct()
        {
            using (var mgr = ProductManager.Create(_rootPath, _dataPath))
            {
                mgr.CreateProduct(_clientName, _info.ProductName, _info.ProductId, _info.CodeId);
            }
        }

        internal ProductInfo GetProductInfo()
        {
            using (var mgr = ProductManager.Create(_rootPath, _dataPath))
            {
                // SingleOrDefault gives null when no product matches and throws when several
                // match.
                return mgr.GetProductsByClient(_clientName).SingleOrDefault(x => x.ProdID == (long)_info.ProductId);
            }
        }

        /// <summary>
        /// Returns true when the product is registered; isActivated then covers both online and
        /// offline activation. On any exception the result is false and isActivated stays false.
        /// </summary>
        internal bool IsProductExist(out bool isActivated)
        {
            isActivated = false;
            try
            {
                using (ProductManager.Create(_rootPath, _dataPath))
                {
                    var info = GetProductInfo();
                    if (info != null)
                    {
                        isActivated = info.State == LicenseState.Activated || info.State == LicenseState.OfflineActivated;
                        return true;
                    }
                }
            }
            catch
            {
            }

            return false;
        }

        #endregion
    }

}
