/*
 * Drives a punch-in and punch-out screen: InitializeAsync hands the navigation parameter to
 * getData, which first takes a front-camera photo and then posts attendance with the device
 * location. A null or non-Attendance parameter leads to a new sign-in record being posted. A
 * passed record whose IsSignIn is set is completed as a sign-out and posted again, while a passed
 * record with IsSignIn false is not posted at all. The photo stage fills UserImage and the shared
 * multipleImages object, and the location stage fills UserName and SignText. Both stages report
 * problems through UserDialogs alerts and loaders, and the stored user's Address value picks the
 * accuracy of the location fix.
 */
using JalneTix.Interfaces;
using JalneTix.Models;
using JalneTix.Services;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using JalneTix.Constants;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Acr.UserDialogs;
using Xamarin.Forms;
using Xamarin.Essentials;

namespace JalneTix.ViewModels
{
    public class PunchInOutPageViewModel : ViewModelBase
    {
        private INavigationService _navigationservice;
        IGenericRepository _genericRepository;
        /// <summary>
        /// Result message set only after a post whose reply has a non-zero Id; it stays unset when
        /// the post fails, no fix is obtained or a mock location is refused.
        /// </summary>
        private string _SignText;
        public string SignText
        {
            get { return _SignText; }
            set
            {
                _SignText = value;
                RaisePropertyChanged(() => SignText);
            }
        }
        /// <summary>
        /// Local path of the captured photo, set before its bytes are read; it stays unset when the
        /// capture is cancelled.
        /// </summary>
        private string _UserImage;
        public string UserImage
        {
            get { return _UserImage; }
            set
            {
                _UserImage = value;
                RaisePropertyChanged(() => UserImage);
            }
        }
        /// <summary>
        /// Filled from the stored user at the start of the location stage, whether or not a photo
        /// was taken.
        /// </summary>
        private string _UserName;
        public string UserName
        {
            get { return _UserName; }
            set
            {
                _UserName = value;
                RaisePropertyChanged(() => UserName);
            }
        }
        public ICommand SubmitCommand
        {
            get
            {
                return new Command(OnSubmitAsync);
            }
        }

        public async void OnSubmitAsync(object obj)
        {
        }
        /// <summary>
        /// Each read builds a new Command; executing it goes back one page through the navigation
        /// service given to the constructor.
        /// </summary>
        public ICommand HomeCommand
        {
            get
            {
                return new Command(Homego);
            }
        }
        public async void Homego(object obj)
        {
            await _navigationservice.NavigateBackAsync();
        }
        /// <summary>
        /// Starts as an empty record, but getData overwrites it with the cast parameter, so it is
        /// null whenever the parameter is not an Attendance, and that null is what chooses the
        /// sign-in path.
        /// </summary>
        Models.Attendance _Attendances = new Models.Attendance();
        /// <summary>
        /// Receives the photo's file name and bytes during the photo stage; Id is always set to 1.
        /// </summary>
        MultipleImages multipleImages = new MultipleImages();
        public PunchInOutPageViewModel(INavigationService navigationService, IGenericRepository genericRepository)
       : base(navigationService)
        {
            _navigationservice = navigationService;
            _genericRepository = genericRepository;
        }
        public Models.Attendance Attendances
        {
            get { return _Attendances; }
            set
            {
                _Attendances = value;
                RaisePropertyChanged(() => Attendances);
            }
        }
        /// <summary>
        /// Runs two stages in order, the photo stage and then the location and post stage. A
        /// missing camera is the only early return, so a denied permission or a cancelled capture
        /// still lets the attendance post go ahead. Exceptions raised inside the second stage's try
        /// are caught and shown as alerts rather than faulting the returned task.
        /// </summary>
        public async Task getData(object data)
        {
            //Init Plugin Media
            await CrossMedia.Current.Initialize();
            // A fresh GUID gives each capture its own name: "NamePOImage", the GUID text, then
            // ".jpg".
            Guid guid = Guid.NewGuid();
            string FileName = "NamePOImage" + guid.ToString() + ".jpg";
            // Stays null until the file is read, and stays null on platforms other than Android
            // and iOS.
            byte[] byte_pic = null;
            // The as cast yields null for a null or non-Attendance parameter instead of throwing.
            Attendances = data as Models.Attendance;


            // The request runs only when either permission is missing; its results replace both
            // statuses, so a partial grant still fails the check below.
            var cameraStatus = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Camera);
            var photostatus = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage);
            if (cameraStatus != PermissionStatus.Granted || photostatus != PermissionStatus.Granted)
            {
                var results = await CrossPermissions.Current.RequestPermissionsAsync(new[] { Permission.Camera, Permission.Storage });
                cameraStatus = results[Permission.Camera];
                photostatus = results[Permission.Storage];

            }

            // Both camera and storage must be granted; otherwise an alert is shown and the
            // location stage still runs.
            if (cameraStatus == PermissionStatus.Granted && photostatus == PermissionStatus.Granted)
            {
                // No camera means no attendance post either, since this returns before the
                // location stage.
                if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
                {
                    await UserDialogs.Instance.AlertAsync("No Camera", ":( No camera avaialble.", "OK");
                    return;
                }
                // Front camera, medium size at quality 70, kept in the WheelmanImages directory
                // instead of the album; a cancelled capture gives a null file.
                var file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
                {
                    Directory = "WheelmanImages",
                    DefaultCamera = Plugin.Media.Abstractions.CameraDevice.Front,
                    Name = FileName,
                    AllowCropping = true,
                    SaveToAlbum = false,
                    PhotoSize = PhotoSize.Medium,
                    CompressionQuality = 70

                });

                // A failed or cancelled capture lands in this catch, and a cancelled one (no file)
                // asks for an image. The loader is hidden and the method still goes on to the
                // location step.
                try
                {
                    UserDialogs.Instance.ShowLoading("Adding image. Please wait..", MaskType.Clear);

                    multipleImages.Id = 1;
                    multipleImages.name = FileName;
                    multipleImages.ImageName = FileName;
                    // byte_pic is still null here; the image is assigned again once the bytes are
                    // read below.
                    multipleImages.Image = byte_pic;
                    // With a cancelled capture file is null, so this line throws and control moves
                    // to the catch.
                    UserImage = file.Path;
                    // Android and iOS read the file with the same helper; any other platform keeps
                    // a null image.
                    if (DeviceInfo.Platform.ToString() == "Android")
                    {
                        byte_pic = ToByteArrayAndroid(file.Path);
                    }
                    else if (DeviceInfo.Platform.ToString() == "iOS")
                    {
                        byte_pic = ToByteArrayAndroid(file.Path);
                    }
                    multipleImages.Image = byte_pic;
                    UserDialogs.Instance.HideLoading();
                }
                catch (Exception ex)
                {
                    // ShowLoading above may still be up when the failure happens, so it is closed
                    // before any alert.
                    UserDialogs.Instance.HideLoading();
                    if (file == null)
                    {
                        UserDialogs.Instance.Alert("Please add an image.", okText: "Ok", title: "Alert");
                    }
                }
            }
            else
            {
                UserDialogs.Instance.Alert("Unable to take photos.", okText: "Ok", title: "Permissions Denied");
            }



            // This loader stays up through the location request and the post; the HideLoading
            // calls at the end close it on paths that do not hide it earlier.
            UserDialogs.Instance.ShowLoading("Loading, Please Wait", MaskType.Black);
            var realmdb = Realms.Realm.GetInstance();


            // The first stored UserLogin supplies the user name, the accuracy setting and, for
            // sign-in, the employee and organisation ids.
            UserLogin myUser = realmdb.All<UserLogin>().FirstOrDefault();
            UserName = myUser.UserName;

            DateTime thisDay = DateTime.Today;
            var d = thisDay.Day.ToString("00");
            var m = thisDay.Month.ToString("00");
            var y = thisDay.Year.ToString();
            // Zero-padded day/month/year: day 5 of month 3 gives "05/03/" followed by the
            // four-digit year; it is sent as DateTime on both paths.
            string TodayDate = d + "/" + m + "/" + y;

            try
            {

                // Non-null record with IsSignIn true goes to sign-out, non-null with IsSignIn
                // false matches no branch and posts nothing, and null goes to sign-in.
                if (Attendances != null)
                {
                    if (Attendances.IsSignIn)
                    {
                        // Medium is kept when the stored Address is empty; each recognised name
                        // maps to the GeolocationAccuracy value of the same name, and any other
                        // text also gives Medium.
                        var request = new GeolocationRequest(GeolocationAccuracy.Medium);
                        if (!string.IsNullOrEmpty(myUser.Address))
                        {
                            if (myUser.Address == "Default")
                            {
                                request = new GeolocationRequest(GeolocationAccuracy.Default);
                            }
                            else if (myUser.Address == "Best")
                            {
                                request = new GeolocationRequest(GeolocationAccuracy.Best);
                            }
                            else if (myUser.Address == "High")
                            {
                                request = new GeolocationRequest(GeolocationAccuracy.High);
                            }
                            else if (myUser.Address == "Low")
                            {
                                request = new GeolocationRequest(GeolocationAccuracy.Low);
                            }
                            else if (myUser.Address == "Lowest")
                            {
                                request = new GeolocationRequest(GeolocationAccuracy.Lowest);
                            }
                            else
                            {
                                request = new GeolocationRequest(GeolocationAccuracy.Medium);
                            }
                        }
                        UserDialogs.Instance.ShowLoading("Fetching Location, Please Wait", MaskType.Black);
                        // Only the accuracy is taken from request; the new request adds a
                        // 20-second timeout. A null fix skips the post without an alert and leaves
                        // the loader to the final HideLoading.
                        var location = await Geolocation.GetLocationAsync(new GeolocationRequest(request.DesiredAccuracy, TimeSpan.FromSeconds(20)));
                        if (location != null)
                        {
                            // A fix from a mock provider is refused: the user is told how to turn
                            // it off and nothing is posted.
                            if (location.IsFromMockProvider)
                            {
                                UserDialogs.Instance.HideLoading();

                                UserDialogs.Instance.Alert("Please follow the steps below to disable or delete the Mock location provider application before punching the call.\n\r " +
                             "\n\r1. On your Android device, go to Settings. \n\r2. Scroll to Developer Options.\n\r3. Open Developer Options and Turn it OFF.\n\r4. Else scroll down and turn OFF/Unselect Mock Location individually."
                             , title: "Alert - Mock Location Detected", okText: "Ok");

                            }
                            else
                            {
                                // Sign-out fields are written onto the record that was passed
                                // in, so its sign-in fields go out unchanged in the same post and
                                // the caller's object is changed too.
                                Models.Attendance attendance = Attendances;
                                attendance.DateTime = TodayDate;
                                // The hour is unpadded and followed by an AM/PM marker, so 3:05:09
                                // in the afternoon is written as the date, a space, "3:05:09", a
                                // space and "PM"; the message below splits on those spaces.
                                attendance.SignOut = DateTime.Now.ToString("dd/MM/yyyy h:mm:ss tt");
                                attendance.IsSignOut = true;
                                attendance.SignOutLat = location.Latitude.ToString();
                                attendance.SignOutLng = location.Longitude.ToString();

                                string Apiurl = "https://welritec-api.example/api/Attendance";
                                // The reply is the record as the server returns it; a null reply
                                // makes result.Id throw, and the general catch below reports that
                                // as a connection problem.
                                Models.Attendance result = await _genericRepository.PostAsyncSingle<Models.Attendance>(attendance, Apiurl);




                                // An Id of 0 in the reply is treated as a failed save and shown as
                                // an alert.
                                if (result.Id != 0)
                                {
                                    try
                                    {
                                        // Index 1 is the time part, "3:05:09" in the example
                                        // above, and index 2 its AM/PM. The catch covers a value
                                        // with fewer parts, where an index is out of range.
                                        SignText = "You have signed out successfully at " + result.SignOut.Split(' ')[1] + " " + result.SignOut.Split(' ')[2];
                                    }
                                    catch (Exception e)
                                    {
                                        SignText = "You have signed out successfully at " + result.SignOut;
                                    }


                                }
                                else
                                {
                                    UserDialogs.Instance.HideLoading();
                                    UserDialogs.Instance.Alert("Opps something went wrong. Please try again.", "Alert", "Ok");
                                }
                            }
                        }
                    }
                }
                else
                {
                        // Same accuracy mapping as the sign-out path, read from the same stored
                        // Address.
                        var request = new GeolocationRequest(GeolocationAccuracy.Medium);
                        if (!string.IsNullOrEmpty(myUser.Address))
                        {
                            if (myUser.Address == "Default")
                            {
                                request = new GeolocationRequest(GeolocationAccuracy.Default);
                            }
                            else if (myUser.Address == "Best")
                            {
                                request = new GeolocationRequest(GeolocationAccuracy.Best);
                            }
                            else if (myUser.Address == "High")
                            {
                                request = new GeolocationRequest(GeolocationAccuracy.High);
                            }
                            else if (myUser.Address == "Low")
                            {
                                request = new GeolocationRequest(GeolocationAccuracy.Low);
                            }
                            else if (myUser.Address == "Lowest")
                            {
                                request = new GeolocationRequest(GeolocationAccuracy.Lowest);
                            }
                            else
                            {
                                request = new GeolocationRequest(GeolocationAccuracy.Medium);
                            }
                        }
                        UserDialogs.Instance.ShowLoading("Fetching Location, Please Wait", MaskType.Black);
                        // Same 20-second request; a null fix again posts nothing.
                        var location = await Geolocation.GetLocationAsync(new GeolocationRequest(request.DesiredAccuracy, TimeSpan.FromSeconds(20)));

                        if (location != null)
                        {
                            if (location.IsFromMockProvider)
                            {
                                UserDialogs.Instance.HideLoading();

                                UserDialogs.Instance.Alert("Please follow the steps below to disable or delete the Mock location provider application before punching the call.\n\r " +
                             "\n\r1. On your Android device, go to Settings. \n\r2. Scroll to Developer Options.\n\r3. Open Developer Options and Turn it OFF.\n\r4. Else scroll down and turn OFF/Unselect Mock Location individually."
                             , title: "Alert - Mock Location Detected", okText: "Ok");


                            }
                            else
                            {
                                // A new record is built because none was passed; sign-out fields
                                // are sent as empty strings and IsSignOut keeps its default.
                                Models.Attendance att = new Models.Attendance();
                                att.SignIn = DateTime.Now.ToString("dd/MM/yyyy h:mm:ss tt");
                                att.IsSignIn = true;
                                att.SignOut = "";
                                att.SignOutLat = "";
                                att.SignOutLng = "";
                                // Both ids come from the stored user, not from the page parameter.
                                att.UserId = myUser.EmployeeId;
                                att.OrganisationId = Convert.ToInt32(myUser.OrganisationId);
                                att.DateTime = TodayDate;
                                att.SignInLat = location.Latitude.ToString();
                                att.SignInLng = location.Longitude.ToString();


                                string Apiurl = "https://welritec-api.example/api/Attendance";
                                Models.Attendance result = await _genericRepository.PostAsyncSingle<Models.Attendance>(att, Apiurl);

                                // As on sign-out, a zero Id in the reply means the record was not
                                // saved.
                                if (result.Id != 0)
                                {
                                    try
                                    {
                                        // Same split as the sign-out text; indexes 1 and 2 are the
                                        // time and AM/PM of the SignIn value.
                                        SignText = "You have signed in successfully at " + result.SignIn.Split(' ')[1] + " " + result.SignIn.Split(' ')[2];
                                    }
                                    catch (Exception e)
                                    {
                                        SignText = "You have signed in successfully at " + result.SignIn;
                                    }

                                }
                                else
                                {
                                    UserDialogs.Instance.HideLoading();
                                    UserDialogs.Instance.Alert("Opps something went wrong. Please try again.", "Alert", "Ok");
                                }
                            }
                        }
                }
            }
            catch (FeatureNotSupportedException fnsEx)
            {
                // Raised when the device has no geolocation support; the full exception text is
                // shown.
                UserDialogs.Instance.HideLoading();

                UserDialogs.Instance.Alert(fnsEx.ToString(), "Feature not supported.", "Ok");
            }
            catch (FeatureNotEnabledException fneEx)
            {
                // Only this exact message gets the enable-location steps; any other
                // FeatureNotEnabledException passes without an alert, and its loader is closed by
                // the HideLoading calls after the try.
                if (fneEx.Message == "Location services are not enabled on device.")
                {
                    UserDialogs.Instance.Alert("Please follow the steps below to enable device location and accuracy.\n\r " +
                        "\n\r1. On your Android device, open the Settings app. \n\r2. Tap Location.\n\r3. Set location as ON.\n\r4. Tap Mode and change the setting to High Accuracy."
                        , "Location Service not enabled.", "Ok");
                }
            }
            catch (PermissionException pEx)
            {
                UserDialogs.Instance.HideLoading();

                // Raised when the location permission is refused during the location request.
                UserDialogs.Instance.Alert("Permission Denied by user, please grant the location permission and try again.", "Permission Not Granted.", "Ok");
            }
            catch (Exception ex)
            {

                // A NullReferenceException, such as one from a null post reply, is recognised by
                // its message text and reported as a connection problem; any other exception shows
                // its full text.
                if (ex.Message.Contains("Object reference not set to an instance of an object."))
                {
                    UserDialogs.Instance.HideLoading();

                    UserDialogs.Instance.Alert("Something went wrong, Please check you have an active internet connection.Then try again.", "Alert", "Ok");
                }
                else
                {
                    UserDialogs.Instance.HideLoading();
                    UserDialogs.Instance.Alert(ex.ToString(), "Error", "Ok");
                }
            }

            // Closes any loader left up by paths that never hide it, such as a successful post, a
            // null fix or the swallowed FeatureNotEnabledException.
            UserDialogs.Instance.HideLoading();

            UserDialogs.Instance.HideLoading();

        }
        /// <summary>
        /// Awaits the whole flow, so initialization completes only after the post finishes or an
        /// alert has been raised.
        /// </summary>
        public override async Task InitializeAsync(object data)
        {
            await getData(data);
        }

        /// <summary>
        /// Reads the whole file into memory: the length from FileInfo sizes one ReadBytes call,
        /// which returns fewer bytes if the stream ends early. It serves both Android and iOS.
        /// </summary>
        public byte[] ToByteArrayAndroid(string imageLocation)
        {
            FileInfo fi = new FileInfo(imageLocation);
            long FileSize = fi.Length;

            using (FileStream fs = new FileStream(imageLocation, FileMode.Open, FileAccess.Read))
            using (BinaryReader br = new BinaryReader(fs))
            {
                byte[] imgbyte = br.ReadBytes((Int32)FileSize);
                return imgbyte;
            }
        }
    }

}
