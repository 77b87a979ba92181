/*
 * Lets the player log in to an existing account, create a new one, or skip, and after a successful
 * login or creation starts the first upload of local high scores before leaving. Update runs a
 * stage machine once per frame; in IDLE, touches on the four text fields open the VirtualKeyboard
 * and touches on the three buttons start LoginExistingUser, CreateUser or SkipLoginCreation.
 * Server calls go through DBManager and answer later through callbacks, which share the
 * pending-credential fields and the _LoggingInUser and _AttemptingToUpload flags with Update.
 * Account creation takes two requests: a uniqueness check, then the create call sent from its
 * callback.
 */
using System;
using System.Linq;
using Graphics;
using Graphics.Display.Buttons;
using Microsoft.Xna.Framework;
using Graphics.ScreenManager;
using Graphics.ScreenManager.Resolution;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using System.Net.NetworkInformation;
using GameMaterial.HighScores;
using Graphics.Animation;
using Graphics.Display;
using Graphics.InputManager;
using Graphics.Settings;
using GameMaterial;
using DoodleDefenseAndroid.GameMaterial;

namespace Doodle_Defense.GameMaterial.Screens
{
    public class SCR_User : Screen
    {
        #region LocalVariables

        /// <summary>
        /// The names double as button IDs: each Button is built with the enum's ToString, and
        /// Update compares button.ID against it.
        /// </summary>
        enum Buttons
        {
            Login,
            CreateNew,
            Skip,
        }

        enum ScreenStage
        {
            INITIALIZE,
            FADEIN,
            IDLE,
            FADEOUT,
            EXIT,
        }

        /// <summary>
        /// Current stage. Update advances it through INITIALIZE, FADEIN, IDLE, FADEOUT and EXIT,
        /// and EXIT sets it back to INITIALIZE so the next showing repeats the setup.
        /// </summary>
        ScreenStage SS = ScreenStage.INITIALIZE;

        FloatingText login_username = null;
        FloatingText login_password = null;

        FloatingText new_username = null;
        FloatingText new_password = null;

        FloatingText ft_errorMessage = null;

        /// <summary>
        /// Real password text. The matching FloatingText shows only asterisks, and login and
        /// creation read these fields instead of the visible text.
        /// </summary>
        private string hidden_login_password = string.Empty;
        private string hidden_new_password = string.Empty;


        /// <summary>
        /// Indexed in enum order: 0 Login, 1 CreateNew, 2 Skip.
        /// </summary>
        Button[] buttons = new Button[3];


        VirtualKeyboard keyboard = null;

        /// <summary>
        /// True from the start of an initial upload that has scores to send until InitialUploadDone
        /// runs; it hides Skip and blocks the Back button.
        /// </summary>
        private bool _AttemptingToUpload = false;


        /// <summary>
        /// Credentials of the login request in flight, read by UserLogginCallback to build the User
        /// and cleared when it returns.
        /// </summary>
        private string _LastAttemptedLogInUserName = string.Empty;
        private string _LastAttemptedLogInPassword = string.Empty;

        /// <summary>
        /// Name and password waiting between the uniqueness check and the create call; CreateUser
        /// clears them first and sets them only once the check is sent.
        /// </summary>
        private string _LastTried_NewUser_Name = string.Empty;
        private string _LastTried_NewUser_Password = string.Empty;

        /// <summary>
        /// True while a login or create request is pending; Update hides Login and CreateNew
        /// meanwhile.
        /// </summary>
        private bool _LoggingInUser = false;

        /// <summary>
        /// True only in IDLE; callbacks ignore server replies outside it, except that the login
        /// callback also accepts FADEIN.
        /// </summary>
        private bool _CanInteract = false;

        /// <summary>
        /// The field that last claimed a touch; EndKeyboard writes the keyboard's result into it.
        /// </summary>
        FloatingText _LastSelectedText = null;

        #endregion

        #region Constructor
        public SCR_User()
            : base("USER")
        {

        }

        #endregion

        #region Screen Overrides

        public override void LoadScreenContent()
        {
            // Content is built once; later showings go through the INITIALIZE stage instead.
            if (!IsLoaded)
            {
                keyboard = new VirtualKeyboard();
     
                InputManager.ResetInputInfo();

                background = new AnimatedEntity("Artwork\\Screens\\LoginScreen", 0.2f,false);
                ScreenComponents.Add(background);

                // Login and CreateNew reuse the same artwork; only their positions differ.
                buttons[0] = new Button(Buttons.Login.ToString(), "Artwork\\Buttons\\User\\nextbutton", new Vector2(499f, 28f), 1, 2, 0.1f);
                buttons[1] = new Button(Buttons.CreateNew.ToString(), "Artwork\\Buttons\\User\\nextbutton", new Vector2(499f, 221f), 1, 2, 0.1f);
                buttons[2] = new Button(Buttons.Skip.ToString(), "Artwork\\Buttons\\User\\skip", new Vector2(700f, 403f), 1, 2, 0.1f);

                foreach (Button button in buttons)
                {
                    ScreenComponents.Add(button);
                }


                // Makes the components transparent before first display, so the FADEIN stage fades
                // them in from nothing.
                TransitionComponents(255, Color.Transparent, false);
                base.LoadScreenContent();

                // All four input boxes are 291 by 32 at x 255; the pair at y 86 and 150 holds the
                // login fields, the pair at y 281 and 346 the new-account fields.
                Rectangle boundingBox = new Rectangle(255, 86, 291, 32);

                login_username = new FloatingText(FloatingText.Alignment.LEFT, boundingBox, Game1.font_Sketch, Color.Black, _depth: 0.1f, _scale: 1.1f);
                boundingBox = new Rectangle(255, 150, 291, 32);
                login_password = new FloatingText(FloatingText.Alignment.LEFT, boundingBox, Game1.font_Sketch, Color.Black, _depth: 0.1f, _scale: 1.1f);

                boundingBox = new Rectangle(255, 281, 291, 32);
                new_username = new FloatingText(FloatingText.Alignment.LEFT, boundingBox, Game1.font_Sketch, Color.Black, _depth: 0.1f, _scale: 1.1f);
                boundingBox = new Rectangle(255, 346, 291, 32);
                new_password = new FloatingText(FloatingText.Alignment.LEFT, boundingBox, Game1.font_Sketch, Color.Black, _depth: 0.1f, _scale: 1.1f);

                boundingBox = new Rectangle(0, 455, 800, 50);

                // Centred status line spanning the full 800-pixel width near the bottom; every
                // message on this screen is shown here.
                ft_errorMessage = new FloatingText(FloatingText.Alignment.MIDDLE, boundingBox, Game1.font_Sketch, Color.Black, _depth: 0.1f, _scale: 1.1f);

                ScreenStrings.Add(login_username);
                ScreenStrings.Add(login_password);
                ScreenStrings.Add(new_username);
                ScreenStrings.Add(new_password);
                ScreenStrings.Add(ft_errorMessage);

                // Prefills the login fields from the logged-in user or the saved credentials.
                UpdateValues();
    
                // Enables every component, buttons included; Update then sets per-button
                // visibility each frame.
                foreach (AnimatedEntity entity in ScreenComponents)
                {
                    entity.Enabled = true;
                    entity.Visible = true;
                }

                base.LoadScreenContent();
            }
        }


        /// <summary>
        /// Refills the login fields, preferring the current logged-in user, then saved credentials
        /// with both parts non-empty, else blanks. The new-account password is cleared only in the
        /// last two cases, because the logged-in branch returns early.
        /// </summary>
        void UpdateValues()
        {
            if(User.LoggedInUser != null)
            {
                login_username.Text = User.LoggedInUser.UserName;
                hidden_login_password = User.LoggedInUser.Password;
                login_password.Text = "********";
                return;
            }
            else if(!string.IsNullOrEmpty(GameSettings.lastKnown_password) && !string.IsNullOrEmpty(GameSettings.lastKnown_username))
            {
                login_username.Text = GameSettings.lastKnown_username;
                login_password.Text = "********";
                hidden_login_password = GameSettings.lastKnown_password;
            }
            else
            {
                login_username.Text = string.Empty;
                login_password.Text = string.Empty;
                hidden_login_password = string.Empty;
            }

            hidden_new_password = string.Empty;
        }

        /// <summary>
        /// Reply to DBManager.LoginUser: a positive val is the account ID, anything else is a
        /// failure whose text is in DBManager._LastMessageReceived. FADEIN is accepted too because
        /// the automatic login is sent in INITIALIZE and may answer before IDLE is reached.
        /// </summary>
        private void UserLogginCallback(int val)
        {
            
            ft_errorMessage.Text = "";
            if(_CanInteract || SS == ScreenStage.FADEIN)
            {
                if (val > 0)
                {
                    User.LoggedInUser = new User()
                    {
                        ID = val,
                        DeviceID = MiscHelper.GetEncodedDeviceID(),
                        UserName = _LastAttemptedLogInUserName,
                        Password = _LastAttemptedLogInPassword
                    };

                    if (User.LoggedInUser != null)
                    {
                        ft_errorMessage.Text = "Successfully logged in.";

                       // Saves these credentials as the last known login.
                       User.SaveLastKnownLogin();                

                        // When this returns true, either there is nothing to send and the upload
                        // finishes at once, or the screen waits for InitialUploadDone, passed in
                        // as the callback; when it returns false the screen leaves straight away.
                        if (HighScores.GetInstance().InitialUpload(InitialUploadDone))
                        {
                            if(HighScores.NothingToUploadInitially)
                            {
                                InitialUploadDone(true);
                            }
                            else
                            {
                                _AttemptingToUpload = true;
                                ft_errorMessage.Text = "Attempting to upload all initial highscores... please wait...";
                            }
                        }
                        else
                        {
                            SS = ScreenStage.FADEOUT;
                        }
                    }
                }
                else
                {
                    ft_errorMessage.Text = DBManager._LastMessageReceived;
                }
            }

            // Runs on every reply, even an ignored one, so the busy flag and pending credentials
            // do not stay set. The User object was already built before they are cleared.
            UpdateValues();
            _LoggingInUser = false;
            _LastAttemptedLogInUserName = string.Empty;
            _LastAttemptedLogInPassword = string.Empty;
        }

        /// <summary>
        /// On success, records the initial upload as done and fades out, showing nothing when there
        /// was nothing to upload. On failure, shows HighScores.LastError and stays; Skip becomes
        /// visible again because the flag is cleared.
        /// </summary>
        private void InitialUploadDone(bool success)
        {
            _AttemptingToUpload = false;
            string message = string.Empty;
            if (success)
            {
                if (!HighScores.NothingToUploadInitially)
                {
                    message = "Successfully uploaded initial highscores.";
                }
                else
                {
                    message = "";
                }
                
                GameSettings.SetInitialUploadDone(true,true);
                SS = ScreenStage.FADEOUT;                
            }
            else
            {
                message = HighScores.LastError;
            }
            ft_errorMessage.Text = message;
        }

        public override void Update()
        {
            // Visibility is recomputed every frame from the flags: Login and CreateNew hide while
            // a request is pending, and Skip hides during an upload.
            bool showNormal = !_LoggingInUser;
            bool skipButtonShow = !_AttemptingToUpload;
            foreach (Button button in buttons)
            {
                if (button.ID == Buttons.Login.ToString())
                {
                    button.Enabled = button.Visible = showNormal;
                }
                else if (button.ID == Buttons.CreateNew.ToString())
                {
                    button.Enabled = button.Visible = !_LoggingInUser;
                }
                else if (button.ID == Buttons.Skip.ToString())
                {
                    button.Enabled = button.Visible = skipButtonShow;
                }
            }

            switch (SS)
            {
                // Resets interaction, button states and input, so a touch left over from the
                // previous screen does not press anything.
                case ScreenStage.INITIALIZE:
                    _CanInteract = false;
                    _LoggingInUser = false;
                    ft_errorMessage.Text = string.Empty;

                    InputManager.ResetInputInfo();
                    foreach (Button button in buttons)
                    {
                        button.ChangeState(false);
                        button.isPressed = false;
                    }
                    Visible = true;
                    UpdateValues();

                    // Automatic login is tried only with a network, no logged-in user and both
                    // saved credentials present; if LoginUser returns false, the wait message is
                    // removed again.
                    if (!MiscHelper.IsNetworkAvailable())
                    {
                        ft_errorMessage.Text = "No network connection. Will not be able to connect.";
                    }
                    else if (User.LoggedInUser == null && !string.IsNullOrEmpty(GameSettings.lastKnown_username) && !string.IsNullOrEmpty(GameSettings.lastKnown_password))
                    {
                        ft_errorMessage.Text = "Attempting automatic login... please wait...";
                        _LastAttemptedLogInUserName = GameSettings.lastKnown_username;
                        _LastAttemptedLogInPassword = GameSettings.lastKnown_password;
                        _LoggingInUser = DBManager.LoginUser(_LastAttemptedLogInUserName, _LastAttemptedLogInPassword, UserLogginCallback);
                        if (!_LoggingInUser)
                        {
                            ft_errorMessage.Text = string.Empty;
                        }
                    }
                    // Moves on to the fade-in whether or not a login was started; any reply is
                    // handled by UserLogginCallback.
                    SS = ScreenStage.FADEIN;
                    break;
                case ScreenStage.FADEIN:
                    _CanInteract = false;
                    // Stays in FADEIN until TransitionComponents returns true.
                    if (TransitionComponents(20, fullColor, true))
                    {
                        SS = ScreenStage.IDLE;
                    }
                    break;

                case ScreenStage.IDLE:
                    // HighScores is updated every frame in IDLE, including while an initial upload
                    // is pending.
                    HighScores.GetInstance().Update();
                    _CanInteract = true;
                    if (_AttemptingToUpload == false)
                    {
                        // The Back button leaves the screen, but not during an upload.
                        if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed)
                        {
                            InputManager.InputResolved = true;
                            SS = ScreenStage.FADEOUT;
                        }
                    }


                    // Runs before the button loop, so a touch on a text field sets InputResolved
                    // and no button reacts to it.
                    CheckFTInput(); //FT checks if your pressing them

                    foreach (Button button in buttons)
                    {
                        // The first button under the touch claims the input: pressing shows the
                        // pressed state and releasing triggers its action. Buttons not under the
                        // touch, or reached after the input was claimed, drop their pressed state.
                        if (button.boundingBox.Contains(InputManager.touchLocation) && !InputManager.InputResolved)
                        {
                            InputManager.InputResolved = true;
                            if (InputManager.IsPressed) //If your holding down
                            {
                                if (!button.isPressed)
                                {
                                    button.ChangeState(true);
                                }
                            }
                            else if (InputManager.IsReleased) //if your releasing
                            {

                                // Each action is guarded again by the same flags that set button
                                // visibility at the top of Update.
                                if (button.ID == Buttons.Login.ToString() && !_LoggingInUser)
                                {
                                    LoginExistingUser();
                                }
                                else if (button.ID == Buttons.CreateNew.ToString() && !_LoggingInUser)
                                {
                                    CreateUser();
                                }
                                else if (button.ID == Buttons.Skip.ToString() && !_AttemptingToUpload)
                                {
                                    SkipLoginCreation();
                                }
                            }
                        }
                        else
                        {
                            if (button.isPressed)
                            {
                                button.ChangeState(false);
                            }
                        }
                    }



                    break;
                case ScreenStage.FADEOUT:
                    _CanInteract = false;
                    if (TransitionComponents(20, Color.Transparent, false))
                    {
                        SS = ScreenStage.EXIT;
                    }
                    break;

                case ScreenStage.EXIT:
                    // Resets to INITIALIZE before handing control back, so the next showing starts
                    // from scratch.
                    SS = ScreenStage.INITIALIZE;
                    ScreenManager.UnMinimize();
                    break;
            }

            base.Update();
        }

        public override void Draw()
        {
            // One batch with the resolution transform: visible components first, then every string
            // drawn at position plus offset in the sketch font.
            spritebatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, Resolutions.rasterizerState, null, Resolutions.globalTransformation);

            foreach (AnimatedEntity item in ScreenComponents)
            {
                if(item.Visible == true)
                {
                    spritebatch.Draw(item.texture, item.position, item.frames[item.currentFrame].image, item.curColor, item.rotation, item.origin, item.scale, SpriteEffects.None, item.depth);
                }
                
            }

            //Draw floating text
            foreach (FloatingText text in ScreenStrings)
            {
                spritebatch.DrawString(Game1.font_Sketch, text.Text, text.position + text.offset, text.curColor, 0, Vector2.Zero, text.scale, SpriteEffects.None, text.depth);
            }
            spritebatch.End();
            base.Draw();
        }
        #endregion

        #region Helpers

        /// <summary>
        /// A touch on a field selects it and claims input at once, but the keyboard opens only on
        /// release. Username fields open with their current text; password fields open empty, so
        /// the stored hidden value is not shown.
        /// </summary>
        private void CheckFTInput()
        {
            if (!InputManager.InputResolved)
            {
                if (login_username.boundingBox.Contains(InputManager.touchLocation))
                {
                    _LastSelectedText = login_username;
                    InputManager.InputResolved = true;
                    if (InputManager.IsReleased)
                    {
                        ShowLocalKeyboard("Enter Existing Username", "A-z and 0-9 valid. Max length 16 characters.", login_username.Text);
                    }
                }
                else if (login_password.boundingBox.Contains(InputManager.touchLocation))
                {
                    _LastSelectedText = login_password;
                    InputManager.InputResolved = true;
                    if (InputManager.IsReleased)
                    {
                        ShowLocalKeyboard("Enter Password", "", "");
                    } 
                }
                else if (new_username.boundingBox.Contains(InputManager.touchLocation))
                {
                    _LastSelectedText = new_username;
                    InputManager.InputResolved = true;
                    if (InputManager.IsReleased)
                    {
                        ShowLocalKeyboard("Enter New username", "A-z and 0-9 valid. Max length 16 characters.", new_username.Text);
                    } 
                }
                else if (new_password.boundingBox.Contains(InputManager.touchLocation))
                {
                    _LastSelectedText = new_password;
                    InputManager.InputResolved = true;
                    if (InputManager.IsReleased)
                    {
                        ShowLocalKeyboard("Enter New password", "", "");
                    }
                }
            }
        }

        /// <summary>
        /// Completion callback of the keyboard: password fields show asterisks and keep the typed
        /// text in the hidden field, while other fields show the text itself.
        /// </summary>
        private void EndKeyboard()
        {
            if(_LastSelectedText != null)
            {
                string end = keyboard.HideKeyBoard();

                if (_LastSelectedText == new_password)
                {
                    _LastSelectedText.Text = "*********";
                    hidden_new_password = end;
                }
                else if (_LastSelectedText == login_password)
                {
                    _LastSelectedText.Text = "*********";
                    hidden_login_password = end;
                }
                else
                {
                    _LastSelectedText.Text = end;
                }
            }

        }

        /// <summary>
        /// Leaves without logging in; no credentials or request flags are changed.
        /// </summary>
        private void SkipLoginCreation()
        {
            _CanInteract = false;
            SS = ScreenStage.FADEOUT;
        }
        #region CreateUser

        /// <summary>
        /// Reply to the uniqueness check sent by CreateUser. If the data is unique and the screen
        /// is interactive, it sends the create request with an MD5 hash of the password, an empty
        /// email and the device ID; CreateNewusercallback handles the answer.
        /// </summary>
        private void IsUserUniquecallback(bool val)
        {
            bool success = val;
            string message = string.Empty;
            if(_CanInteract)
            {
                if (val)
                {
                    if (!DBManager.TryCreateNewUser(_LastTried_NewUser_Name, MiscHelper.CalculateMD5Hash(_LastTried_NewUser_Password), string.Empty, MiscHelper.GetEncodedDeviceID(), CreateNewusercallback))
                    {
                        message = DBManager._LastMessageReceived;
                        success = false;
                    }
                    else
                    {
                        message = "Information Unique. Attempting to create user...";
                    }
                }
                else
                {
                    message = DBManager._LastMessageReceived;
                }
                ft_errorMessage.Text = message;
            }

            // When the name was not unique or the create request could not be sent, the pending
            // data and busy flag are cleared so the buttons return.
            if(!success)
            {
                _LastTried_NewUser_Name = string.Empty;
                _LastTried_NewUser_Password = string.Empty;
                _LoggingInUser = false;
            }
            
        }

        /// <summary>
        /// Reply to the create request: a positive val is the new account ID. It then follows the
        /// same save and initial-upload steps as a login, and always clears the pending data and
        /// busy flag at the end.
        /// </summary>
        private void CreateNewusercallback(int val)
        {
            string message = string.Empty;
            

            if (_CanInteract)
            {
                if (val > 0)
                {
                    User.LoggedInUser = new User()
                    {
                        ID = val,
                        UserName = _LastTried_NewUser_Name,
                        Password = _LastTried_NewUser_Password,
                        Email = string.Empty,
                        DeviceID = MiscHelper.GetEncodedDeviceID(),
                    };

                    User.SaveLastKnownLogin();

                    if (HighScores.GetInstance().InitialUpload(InitialUploadDone))
                    {
                        if (HighScores.NothingToUploadInitially)
                        {
                            InitialUploadDone(true);
                        }
                        else
                        {
                            _AttemptingToUpload = true;
                            message = "Attempting to upload all initial highscores... please wait...";
                        }
                    }
                    else
                    {
                        SS = ScreenStage.FADEOUT;
                    }
                }
                else
                {
                    message = DBManager._LastMessageReceived;
                }
            }

            // Written even when the reply was ignored, so any older message is replaced by an
            // empty one.
            ft_errorMessage.Text = message;


            _LastTried_NewUser_Name = string.Empty;
            _LastTried_NewUser_Password = string.Empty;
            _LoggingInUser = false;
        
        }

        /// <summary>
        /// Validates locally, in order: username length between User.MIN_USER_LENGTH and
        /// User.MAX_USER_LENGTH, password length from 4 to 16, then User.IsTextFriendly, whose out
        /// message is shown on failure. For example, a valid name with a 3-character password stops
        /// at the second check. The pending fields and busy flag are set only once the uniqueness
        /// request is sent.
        /// </summary>
        private void CreateUser()
        {
            string name = new_username.Text;
            string password = hidden_new_password;
            string message = string.Empty;
            _LastTried_NewUser_Name = string.Empty;
            _LastTried_NewUser_Password = string.Empty;

            if (!string.IsNullOrEmpty(name) && name.Length >= User.MIN_USER_LENGTH && name.Length <= User.MAX_USER_LENGTH)
            {
                if (!string.IsNullOrEmpty(password) && password.Length >= 4 && password.Length <= 16)
                {             
                    if (User.IsTextFriendly(name, out message))
                    {
                        if (DBManager.UserDataIsUnique(name, string.Empty, MiscHelper.GetEncodedDeviceID(), IsUserUniquecallback))
                        {
                            _LastTried_NewUser_Name = name;
                            _LastTried_NewUser_Password = password;
                            _LoggingInUser = true;
                            message = "Verifying if user information is unique... Please wait.";
                        }
                        else
                        {
                            message = "Failed to verify user. Cannot connect to server.";
                        }
                    }
                }
                else
                {
                    message = String.Format("Password cannot be empty and must be between {0} and {1} characters long.", 4, 16);
                }
            }
            else
            {
                message = String.Format("Username cannot be empty and must be between {0} and {1} characters long.", User.MIN_USER_LENGTH, User.MAX_USER_LENGTH);
            }

            ft_errorMessage.Text = message;

        }

        #endregion

        #region Login User

        /// <summary>
        /// Uses the visible username and the hidden password. LoginUser's return value tells
        /// whether a request was sent, and only then does the busy flag hide Login and CreateNew
        /// until UserLogginCallback runs.
        /// </summary>
        private void LoginExistingUser()
        {
            ft_errorMessage.Text = string.Empty;

            _LastAttemptedLogInUserName = login_username.Text;
            _LastAttemptedLogInPassword = hidden_login_password;

            //Check for network.
            if (!MiscHelper.IsNetworkAvailable())
            {
                ft_errorMessage.Text = "No network connection detected on device.";
            }
            else
            {
                _LoggingInUser = DBManager.LoginUser(_LastAttemptedLogInUserName, _LastAttemptedLogInPassword, UserLogginCallback);

                if (_LoggingInUser)
                {
                    ft_errorMessage.Text = "Attempting to login user...";
                }
            }
        }

        #endregion

        /// <summary>
        /// Passes EndKeyboard as the callback that receives the typed text.
        /// </summary>
        private void ShowLocalKeyboard(string title, string description, string currentString = "")
        {
            keyboard.ShowKeyBoard(EndKeyboard, title, description, currentString, string.Empty);
        }
        #endregion
    }
}
