/*
 * Handles Google sign-in and the backup file transfer to and from one Google Drive folder.
 * GoogleAuthentication drives an OAuth2 login through a presenter and keeps the resulting account
 * in GoogleAccountStore, refreshing it with its refresh token when needed. GoogleDriveUploader
 * finds or creates the configured backup folder, then uploads each file into it with the device
 * name attached. GoogleDriveDownloader lists that folder and turns each Drive item into a
 * FileInfo, preferring a timestamp taken from the file name when it agrees with Drive's creation
 * time. The JSON-mapped types carry Drive's item and list data between these classes and
 * IGoogleDriveApi.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Dorrivan.Libs.App.Backup.Contracts;
using Newtonsoft.Json;

#pragma warning disable 1591

namespace Dorrivan.Libs.App.Backup.GoogleDrive
{
#region GoogleAuthentication

internal class GoogleAuthentication : IAuthentication
{
  public GoogleAuthentication(
    Func<Xamarin.Auth.OAuth2Authenticator> authenticatorFactory,
    Xamarin.Auth.Presenters.OAuthLoginPresenter loginPresenter,
    GoogleAccountStore accountStore,
    [global::Unity.Dependency("PlatformConfigurationDictionary")] Dorrivan.Libs.App.Configuration.Contracts.IConfigDictionary<string> platformConfiguration)
  {
    _authenticatorFactory = authenticatorFactory;
    _loginPresenter = loginPresenter;
    _accountStore = accountStore;
    _platformConfiguration = platformConfiguration;
    // Starts a refresh of any stored account; the returned task is not awaited, so construction
    // finishes before the refresh does.
    RefreshAuthentication();
  }

  public event EventHandler AuthenticationChanged;

  public async Task<string> GetTokenAsync()
  {
    // Each call first refreshes an expired stored account, so the token returned here comes from
    // the account as it stands after that refresh.
    await RefreshAuthentication();
    var account = await _accountStore.GetAccountAsync();
    if (account is null)
    {
      // An empty string, not null, means no account is stored.
      return string.Empty;
    }

    return account.Properties[GoogleDriveConstants.AccountPropertyAccessToken];
  }

  public async Task<bool> IsAuthenticatedAsync()
  {
    return await _accountStore.GetHasStoredAccountAsync();
  }

  public void LogOut()
  {
    _accountStore.Clear();
  }

  public void ProcessWebAuthenticationResult(Uri uri)
  {
    // Hands the redirect URI back to the current authenticator so it can finish the login flow,
    // then notifies listeners.
    _authenticator.OnPageLoading(uri);
    OnAuthenticationChanged();
  }

  public async Task<RequestAuthenticationResult> RequestAuthenticationAsync()
  {
    // A new authenticator is created before each login, and the wait below ends only when its
    // Completed handler clears _isAuthenticating.
    InitAuthenticator();
    await AuthenticateAsync();
    var isAuthenticated = await _accountStore.GetHasStoredAccountAsync();
    // GetTokenAsync also runs a refresh, which replaces the authenticator again.
    var token = await GetTokenAsync();
    return new RequestAuthenticationResult(isAuthenticated, token);
  }

  private async Task AuthenticateAsync()
  {
    _isAuthenticating = true;
    _loginPresenter.Login(_authenticator);
    // Spins on a thread-pool thread until AuthenticatorOnCompleted sets the flag to false; the
    // flag is volatile, so the loop sees that write from another thread.
    await Task.Run(() =>
    {
      while (_isAuthenticating)
      {
      }
    });
  }

  private void InitAuthenticator()
  {
    var newAuthenticator = CreateAuthenticator();
    ReplaceAuthenticator(newAuthenticator);
  }

  private Xamarin.Auth.OAuth2Authenticator CreateAuthenticator()
  {
    return _authenticatorFactory();
  }

  private void ReplaceAuthenticator(Xamarin.Auth.OAuth2Authenticator newAuthenticator)
  {
    if (_authenticator is object)
    {
      // Detaching the old handler keeps a replaced authenticator from storing an account or ending
      // a wait that belongs to the new one.
      _authenticator.Completed -= AuthenticatorOnCompleted;
    }
             
    _authenticator = newAuthenticator;
    _authenticator.Completed += AuthenticatorOnCompleted;
  }

  private async void AuthenticatorOnCompleted(object sender, Xamarin.Auth.AuthenticatorCompletedEventArgs authenticatorCompletedEventArgs)
  {
    if (authenticatorCompletedEventArgs.IsAuthenticated)
    {
      // The flag is cleared only after this store finishes, so a waiting
      // RequestAuthenticationAsync finds the account already stored. A failed or cancelled login
      // skips the store but still ends the wait.
      await StoreAccountWithExpiry(authenticatorCompletedEventArgs.Account);
    }

    _isAuthenticating = false;
  }

  private async Task RefreshAuthentication()
  {
    // Every refresh swaps in a fresh authenticator, which RefreshAccount then uses for the token
    // request.
    InitAuthenticator();
    var isAuthenticated = await IsAuthenticatedAsync();
    if (isAuthenticated)
    {
      // The variable is reused here: from now on it holds whether the stored account must be
      // refreshed. A refresh therefore happens only when an account is stored and is also due for
      // refreshing.
      isAuthenticated = await AccountIsExpiredAsync();
    }

    if (isAuthenticated)
    {
      await RefreshExpiredAccount();
    }   
  }

  private async Task<bool> AccountIsExpiredAsync()
  {
    var account = await _accountStore.GetAccountAsync();
    if (account is object && account.MustBeRefreshed())
    {
      return true;
    }

    return false;
  }

  private async Task RefreshExpiredAccount()
  {
    try
    {
      var account = await _accountStore.GetAccountAsync();
      if (account is null)
      {
        return;
      }

      await RefreshAccount(account);
    }
    catch (Xamarin.Auth.AuthException)
    {
      // A rejected refresh removes the stored account, so IsAuthenticatedAsync reports false
      // afterwards.
      _accountStore.Clear();
    }
  }

  private async Task RefreshAccount(Xamarin.Auth.Account account)
  {
    var refreshQueryValues = BuildRefreshTokenQueryValues(account);
    var response = await _authenticator.RequestAccessTokenAsync(refreshQueryValues);
    // The token response overwrites the account's properties, including the access token that
    // GetTokenAsync reads, before the account is stored again.
    account.SetValuesFromDictionary(response);
    await StoreAccountWithExpiry(account);
  }

  private Dictionary<string, string> BuildRefreshTokenQueryValues(Xamarin.Auth.Account account)
  {
    // Form values for an OAuth2 refresh_token grant: the stored refresh token plus the client id
    // from platform configuration.
    var result = new Dictionary<string, string>
           {
             {"refresh_token", account.Properties["refresh_token"]},
             {"client_id", _platformConfiguration["OAuth2ClientId"]},
             {"grant_type", "refresh_token"}
           };
    return result;
  }

  private async Task StoreAccountWithExpiry(Xamarin.Auth.Account account)
  {
    // Both the first login and every refresh store through here, so each stored account has just
    // had UpdateExpiryTimestamp called on it.
    account.UpdateExpiryTimestamp();
    await _accountStore.StoreAsync(account);
  }

  private void OnAuthenticationChanged()
  {
    AuthenticationChanged?.Invoke(this, EventArgs.Empty);
  }

  private readonly GoogleAccountStore _accountStore;
  private readonly Configuration.Contracts.IConfigDictionary<string> _platformConfiguration;
  private readonly Func<Xamarin.Auth.OAuth2Authenticator> _authenticatorFactory;
  private readonly Xamarin.Auth.Presenters.OAuthLoginPresenter _loginPresenter;
  private Xamarin.Auth.OAuth2Authenticator _authenticator;
  /// <summary>
  /// Set by AuthenticateAsync and cleared by AuthenticatorOnCompleted on another thread.
  /// </summary>
  private volatile bool _isAuthenticating;
}
#endregion

#region GoogleDriveDownloader

internal class GoogleDriveDownloader : IBackupFileLoader
{
  /// <summary>
  /// Matches the names ZipBackup writes, like "backup_2021-03-05_142530": year-month-day, then
  /// hour, minute and second with no separators. The match may sit anywhere in the name.
  /// </summary>
  private static readonly string ParseTimestampRegexPattern = @"backup_([0-9]{4})-([0][0-9]|1[0-2])-([0-2][0-9]|3[01])_([01][0-9]|2[0-3])([0-5][0-9])([0-5][0-9])";
  /// <summary>
  /// The comparison is strict, so the two times must differ by less than two whole minutes.
  /// </summary>
  private static readonly int MaximumDeviationForFileNameTimestampInMinutes = 2;

  private readonly IGoogleDriveApi _googleDriveApi;
  private readonly string _backupFolder;

  public GoogleDriveDownloader(
    IGoogleDriveApi googleDriveApi,
    [global::Unity.Dependency("PlatformConfigurationDictionary")] Dorrivan.Libs.App.Configuration.Contracts.IConfigDictionary<string> platformConfiguration)
  {
    _googleDriveApi = googleDriveApi;
    _backupFolder = platformConfiguration["BackupFolder"];
  }

  public async Task<System.IO.Stream> ReadFileAsync(Contracts.FileInfo fileToRead, CancellationToken cancellationToken)
  {
    // The id comes from a FileInfo built by ListFilesAsync.
    return await _googleDriveApi.DownloadFileAsync(fileToRead.Id, cancellationToken);
  }

  public async Task<System.Collections.Generic.IEnumerable<Contracts.FileInfo>> ListFilesAsync(CancellationToken cancellationToken)
  {
    // A missing folder yields an empty list without a listing call.
    if (await _googleDriveApi.FolderExists(_backupFolder, cancellationToken))
    {
      var googleDriveItemList = await _googleDriveApi.ListFilesInFolder(_backupFolder, cancellationToken);
      // The API has already gathered the items of every page.
      return googleDriveItemList.Items.Select(ToFileInfo);
    }

    return Enumerable.Empty<Contracts.FileInfo>();
  }

  private static Contracts.FileInfo ToFileInfo(GoogleDriveItem googleDriveItem)
  {
    var timestamp = GetTimestamp(googleDriveItem);
    var result = new Contracts.FileInfo
                 {
                   Name = googleDriveItem.Name,
                   Id = googleDriveItem.Id,
                   Timestamp = timestamp,
                   DeviceName = googleDriveItem.Properties.DeviceName
                 };
    return result;
  }

  private static DateTime GetTimestamp(GoogleDriveItem googleDriveItem)
  {
    // A missing creation time becomes DateTime.MinValue. No parsed name time can then lie within
    // two minutes of it, so such items keep MinValue.
    var result = googleDriveItem.CreatedTime?.ToLocalTime() ?? default;
    var match = System.Text.RegularExpressions.Regex.Match(googleDriveItem.Name, ParseTimestampRegexPattern);
    if (match.Success)
    {
      var year = int.Parse(match.Groups[1].Value);
      var month = int.Parse(match.Groups[2].Value);
      var day = int.Parse(match.Groups[3].Value);
      var hour = int.Parse(match.Groups[4].Value);
      var minute = int.Parse(match.Groups[5].Value);
      var second = int.Parse(match.Groups[6].Value);
      // The parsed time has no time zone and is compared with Drive's creation time after that
      // time is converted to local time.
      var parsedTimePoint = new DateTime(year, month, day, hour, minute, second);
      if (ShouldUseParsedTimestamp(parsedTimePoint, result))
      {
        result = parsedTimePoint;
      }
    }
              
    return result;
  }

  private static bool ShouldUseParsedTimestamp(DateTime parsedTimestamp, DateTime metadataTimestamp)
  {
    // Example: metadata 14:25:30, name 14:26:10 gives 0.67 minutes, so the name's time is used; at
    // 14:28:30 the gap is 3 minutes and the metadata time stays.
    return Math.Abs((metadataTimestamp - parsedTimestamp).TotalMinutes) < MaximumDeviationForFileNameTimestampInMinutes;
  }
}
#endregion

#region GoogleDriveFileProperties

/// <summary>
/// A value type, so an item whose JSON has no properties object still has one, with a null
/// DeviceName.
/// </summary>
public struct GoogleDriveFileProperties
{
  /// <summary>
  /// With no name given, the JSON key is the member name, DeviceName.
  /// </summary>
  [JsonProperty]
  public string DeviceName { get; set; }
}
#endregion

#region GoogleDriveItem

public class GoogleDriveItem
{
  [JsonProperty("name")]
  public string Name { get; set; }

  [JsonProperty("id")]
  public string Id { get; set; }

  [JsonProperty("mimeType")]
  public string MimeType { get; set; }

  [JsonProperty("parents")]
  public string[] Parents { get; set; }

  [JsonProperty("createdTime")]
  public DateTime? CreatedTime { get; set; }

  [JsonProperty("properties")]
  public GoogleDriveFileProperties Properties { get; set; }

  /// <summary>
  /// There is no id because Drive assigns one when the folder is created.
  /// </summary>
  public static GoogleDriveItem Folder(string folderName)
  {
    return new GoogleDriveItem { MimeType = GoogleDriveConstants.FolderMimeType, Name = folderName };
  }

  public static GoogleDriveItem File(string fileName, string fileId, string mimeType, params string[] parents)
  {
    // parents holds the ids of the folders the file goes into.
    return new GoogleDriveItem { Name = fileName, Id = fileId, MimeType = mimeType, Parents = parents };
  }
}
#endregion

#region GoogleDriveItemList

public class GoogleDriveItemList
{
  [JsonProperty("files")]
  public List<GoogleDriveItem> Items { get; set; }

  /// <summary>
  /// Drive's continuation token for the next page of a listing; it is null on the last page.
  /// </summary>
  [JsonProperty("nextPageToken")]
  public string NextPageToken { get; set; }
}
#endregion

#region GoogleDriveUploader

public class GoogleDriveUploader : IBackupFileSaver
{
  private readonly string _backupFolder;
  private readonly IGoogleDriveApi _googleDriveApi;

  public GoogleDriveUploader(
    IGoogleDriveApi googleDriveApi,
    [global::Unity.Dependency("PlatformConfigurationDictionary")] Dorrivan.Libs.App.Configuration.Contracts.IConfigDictionary<string> platformConfiguration)
  {
    _googleDriveApi = googleDriveApi;
    _backupFolder = platformConfiguration["BackupFolder"];
  }

  public async Task SaveFileAsync(
    System.IO.Stream stream,
    Contracts.FileInfo fileInfo,
    CancellationToken cancellationToken,
    BackupProgressCallback backupProgressCallback = null)
  {
    GoogleDriveItem folder;
    // Finds the backup folder or creates it, so the first upload also sets up the folder that
    // ListFilesAsync reads.
    if (await _googleDriveApi.FolderExists(_backupFolder, cancellationToken))
    {
      folder = await _googleDriveApi.GetFolder(_backupFolder, cancellationToken);
    }
    else
    {
      folder = await _googleDriveApi.CreateFolder(_backupFolder, cancellationToken);
    }

    // A null id lets Drive assign one, and the parent id places the file inside the backup folder.
    var file = GoogleDriveItem.File(fileInfo.Name, null, fileInfo.MimeType, folder.Id);
    file.Properties = new GoogleDriveFileProperties
                      {
                        DeviceName = fileInfo.DeviceName
                      };
    await _googleDriveApi.UploadFileToFolder(file, stream, cancellationToken, backupProgressCallback);
  }
}
#endregion
}
