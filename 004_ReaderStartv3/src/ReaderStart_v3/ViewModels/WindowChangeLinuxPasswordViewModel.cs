/*
 * Lets the user change a Linux account password on the connected reader. OK raises IsBusy and runs
 * ChangeLinuxPasswordTask, which first checks that the two new-password entries match. It then
 * asks the reader for the stored password value with the configurator GetPassword call and sends a
 * SetPassword call whose payload depends on how that value splits. The returned text is shown in a
 * message box, and the OK button glows by the outcome. The bound properties hold the entered name
 * and passwords, which the task reads through their backing fields.
 */
using Effects;
using ReaderFunctionsClass;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace ReaderStartV3.ViewModels
{
  // MEF gives every import a fresh instance under NonShared, so entered passwords never carry over
  // from one opening of the dialog to the next.
  [Export(typeof(WindowChangeLinuxPasswordViewModel))]
  [PartCreationPolicy(CreationPolicy.NonShared)]
  #region Class WindowChangeLinuxPasswordViewModel
  internal class WindowChangeLinuxPasswordViewModel : Caliburn.DialogViewModel
  {
    #region Fields

    /// <summary>
    /// Injected dialog service; OK uses it only to show the outcome of the password change.
    /// </summary>
    private readonly Interfaces.IDialogManager _dialogManager;

    private bool _isBusy;
    private GlowBehavior.GlowState _okGlowState;

    #endregion

    #region Properties

    #region IsBusy

    public bool IsBusy
    {
      get { return _isBusy; }
      set
      {
        if (_isBusy != value)
        {
          _isBusy = value;
          NotifyOfPropertyChange();
        }
      }
    }

    #endregion IsBusy

    #region Usernames

    /// <summary>
    /// Static list of selectable account names shared by all instances; its first entry supplies
    /// the default for Username.
    /// </summary>
    public static string[] Usernames { get; } = new string[] { "root", "user" };

    #endregion Usernames

    #region Username

    /// <summary>
    /// Starts as "root", the first entry of Usernames; the constructor may replace it.
    /// </summary>
    private string _username = Usernames.FirstOrDefault();
    public string Username
    {
      get { return _username; }
      set
      {
        if (_username != value)
        {
          _username = value;
          NotifyOfPropertyChange();
        }
      }
    }

    #endregion Username

    #region OldPassword

    private string _oldPassword = string.Empty;
    public string OldPassword
    {
      get { return _oldPassword; }
      set
      {
        if (_oldPassword != value)
        {
          _oldPassword = value;
          NotifyOfPropertyChange();
        }
      }
    }

    #endregion OldPassword

    #region NewPassword

    private string _newPassword = string.Empty;
    public string NewPassword
    {
      get { return _newPassword; }
      set
      {
        if (_newPassword != value)
        {
          _newPassword = value;
          NotifyOfPropertyChange();
        }
      }
    }

    #endregion NewPassword

    #region NewPasswordRepeat

    private string _newPasswordRepeat = string.Empty;
    public string NewPasswordRepeat
    {
      get { return _newPasswordRepeat; }
      set
      {
        if (_newPasswordRepeat != value)
        {
          _newPasswordRepeat = value;
          NotifyOfPropertyChange();
        }
      }
    }

    #endregion NewPasswordRepeat

    #region OK

    /// <summary>
    /// IsBusy covers only the reader exchange and is cleared before the message box opens. Because
    /// ShowDialogAsync is awaited, OKGlowState changes only after the user closes that box.
    /// </summary>
    public async void OK()
    {
      IsBusy = true;
      (bool ok, string result) = await ChangeLinuxPasswordTask();
      IsBusy = false;

      await _dialogManager.ShowDialogAsync(new WindowMessageBoxViewModel(
        $"{ReaderStartV3.Properties.Resources.ChangeLinuxPassword}: {result}",
        null,
        ok ? MessageBoxImage.Information : MessageBoxImage.Stop,
        MessageBoxButton.OK,
        false),
        null, true);
      OKGlowState = ok ? GlowBehavior.GlowState.OK : GlowBehavior.GlowState.Error;
    }

    #endregion OK

    #region Cancel
    /// <summary>
    /// Closes without contacting the reader, so nothing entered is sent.
    /// </summary>
    public void Cancel()
    {
      TryClose();
    }
    #endregion

    #region CloseDialog
    public void CloseDialog()
    {
      TryClose();
    }
    #endregion

    #region OKGlowState

    /// <summary>
    /// Unlike the other setters, this one notifies on every assignment, even when the state is
    /// unchanged.
    /// </summary>
    public GlowBehavior.GlowState OKGlowState
    {
      get { return _okGlowState; }
      set
      {
        _okGlowState = value;
        NotifyOfPropertyChange();
      }
    }

    #endregion OKGlowState

    #endregion Properties

    #region Constructor

    /// <summary>
    /// MEF calls this private constructor. If the reader is securely connected, that connection's
    /// user name replaces the default selection.
    /// </summary>
    [ImportingConstructor]
    private WindowChangeLinuxPasswordViewModel(
      Interfaces.IDialogManager dialogManager,
      Globals.IGlobalReader globalReader)
    {
      _dialogManager = dialogManager;

      if (globalReader.IsSecureConnected)
      {
        Username = globalReader.SecureConnectedUsername;
      }
    }

    #endregion Constructor

    #region Functions

    /// <summary>
    /// Returns (ok, message); ok becomes true only when SetPassword reports no reader error, no
    /// timeout and a NOERROR result flag. Every other stage that fails yields a message naming the
    /// configurator call and the translated cause.
    /// </summary>
    private async Task<(bool, string)> ChangeLinuxPasswordTask()
    {
      bool ok = false;
      string result;

      // String.Equals here is ordinal and case-sensitive; when the entries differ, nothing is sent
      // to the reader. Two empty entries count as a match.
      if (_newPassword.Equals(_newPasswordRepeat))
      {
        // Payload is the UTF-8 user name followed by a zero byte that terminates it.
        var rc = await ReaderFunctions.RRU4ConfiguratorTask(
          ReaderFunctions.EnumRRU4Configurator.GetPassword,
          System.Text.Encoding.UTF8.GetBytes($"{_username}\0"));

        if (rc.ReaderErrorCode == RRU4DotNet.tReaderErrorCode.NOERROR)
        {
          if (rc.Timeout == false)
          {
            if (rc.ResultFlag == RRU4DotNet.tResultFlag.NOERROR)
            {
              if (rc.ResultData != null)
              {
                string resultText = System.Text.Encoding.UTF8.GetString(rc.ResultData);
                // The reply is split on '$' with empty pieces dropped, and the piece count picks
                // the branch. For example, "a$b" gives two pieces and "$a" gives one.
                string[] data = resultText.Split(new char[]{'$'}, System.StringSplitOptions.RemoveEmptyEntries);
                switch (data.Length)
                {
                  // Reached when the reply is empty or consists only of '$' characters.
                  case 0:
                    result = $"{"RRU4Configurator"}: {"GetPassword"}: {ReaderStartV3.Properties.Resources.NoData}";
                    break;
                  case 1:
                    // With one piece, that piece is the second argument to MD5SaltEncrypt for the
                    // old password. The reader then receives the user name, the hashed new
                    // password and that old-password hash, each ended by a zero byte.
                    var md5Old = data[0];
                    rc = await ReaderFunctions.RRU4ConfiguratorTask(
                      ReaderFunctions.EnumRRU4Configurator.SetPassword,
                      System.Text.Encoding.UTF8.GetBytes($"{_username}\0{ClassLibrary.MD5SaltEncryptionClass.MD5SaltEncrypt(_newPassword)}\0{ClassLibrary.MD5SaltEncryptionClass.MD5SaltEncrypt(_oldPassword, md5Old)}\0"));
                    if (rc.ReaderErrorCode == RRU4DotNet.tReaderErrorCode.NOERROR)
                    {
                      if (rc.Timeout == false)
                      {
                        if (rc.ResultFlag == RRU4DotNet.tResultFlag.NOERROR)
                        {
                          ok = true;
                          result = $"RRU4Configurator: SetPassword: {ReaderStartV3.Properties.Resources.Successful}";
                        }
                        else
                        {
                          result = $"RRU4Configurator: SetPassword: {Helper.TranslateResultFlag.Translate(rc.ResultFlag)}";
                        }
                      }
                      else
                      {
                        result = $"RRU4Configurator: SetPassword: {ReaderStartV3.Properties.Resources.Timeout}";
                      }
                    }
                    else
                    {
                      result = $"RRU4Configurator: SetPassword: {Helper.TranslateReaderErrorCode.Translate(rc.ReaderErrorCode)}";
                    }
                    break;
                  // With two or more pieces, the second is the salt, and the old password is
                  // checked locally by comparing its hash with the whole reply text. Only on a
                  // match is SetPassword sent, carrying just the user name and the hashed new
                  // password.
                  default:
                    if (resultText == ClassLibrary.MD5SaltEncryptionClass.MD5SaltEncrypt(_oldPassword, data[1]))
                    {
                      rc = await ReaderFunctions.RRU4ConfiguratorTask(
                        ReaderFunctions.EnumRRU4Configurator.SetPassword,
                        System.Text.Encoding.UTF8.GetBytes($"{_username}\0{ClassLibrary.MD5SaltEncryptionClass.MD5SaltEncrypt(_newPassword)}\0"));

                      if (rc.ReaderErrorCode == RRU4DotNet.tReaderErrorCode.NOERROR)
                      {
                        if (rc.Timeout == false)
                        {
                          if (rc.ResultFlag == RRU4DotNet.tResultFlag.NOERROR)
                          {
                            ok = true;
                            result = $"RRU4Configurator: SetPassword: {ReaderStartV3.Properties.Resources.Successful}";
                          }
                          else
                          {
                            result = $"RRU4Configurator: SetPassword: {Helper.TranslateResultFlag.Translate(rc.ResultFlag)}";
                          }
                        }
                        else
                        {
                          result = $"RRU4Configurator: SetPassword: {ReaderStartV3.Properties.Resources.Timeout}";
                        }
                      }
                      else
                      {
                        result = $"RRU4Configurator: SetPassword: {Helper.TranslateReaderErrorCode.Translate(rc.ReaderErrorCode)}";
                      }
                    }
                    else
                    {
                      // The local check failed, so no SetPassword request is made.
                      result = $"{ReaderStartV3.Properties.Resources.OldPasswordDontMatch}";
                    }
                    break;
                }
              }
              else
              {
                // GetPassword succeeded but returned no data at all.
                result = $"{"RRU4Configurator"}: {"GetPassword"}: {ReaderStartV3.Properties.Resources.NoData}";
              }
            }
            else
            {
              result = $"{"RRU4Configurator"}: {"GetPassword"}: {Helper.TranslateResultFlag.Translate(rc.ResultFlag)}";
            }
          }
          else
          {
            result = $"{"RRU4Configurator"}: {"GetPassword"}: {ReaderStartV3.Properties.Resources.Timeout}";
          }
        }
        else
        {
          result = $"{"RRU4Configurator"}: {"GetPassword"}: {Helper.TranslateReaderErrorCode.Translate(rc.ReaderErrorCode)}";
        }
      }
      else
      {
        result = $"{ReaderStartV3.Properties.Resources.NewPasswordsDontMatch}";
      }
      return (ok, result);
    }

    #endregion Functions
  }
  #endregion Class WindowChangeLinuxPasswordViewModel
}
