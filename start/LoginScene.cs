// The first scene: the login and registration screen with PlayFabTesting, its fields, panels and
// the buttons wired to Login, RegisterUser, AnonymousRegistrationLogin and the developers' LoginAs_*,
// and the demo level's loader.
using Make = GameStart.Build;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GameStart
{
    public static class LoginScene
    {
        public const string Name = "Login";

        public static void Build()
        {
            GameObject camera = Make.Object("LoginCamera");
            camera.AddComponent<Camera>();
            Make.Add<EventSystem>("EventSystem");

            // PlayFabTesting lives on past the login (its inventory coroutines run in the hub), so it
            // is not on the canvas that LoadGameScene switches off.
            var login = Make.Add<PlayFabTesting>("PlayFab");
            Canvas canvas = Make.Canvas("LoginCanvas");
            login.autentificationCanvas = canvas.gameObject;
            login.autentificationCamera = camera;
            Transform ui = canvas.transform;

            // The first screen of a new player: the way to the registration or the login panel.
            GameObject menu = Make.Ui("ButtonMenu", ui, false);
            GameObject registration = Make.Ui("Registration", ui, false);
            GameObject loginPanel = Make.Ui("LoginPanel", ui, false);
            Make.Button("ShowRegistration", menu.transform, () => { registration.SetActive(true); menu.SetActive(false); });
            Make.Button("ShowLogin", menu.transform, () => { loginPanel.SetActive(true); menu.SetActive(false); });
            login.uiButtonMenu = menu;
            login.uiRegistration = registration;
            login.uiLogin = loginPanel;

            login.nameField_Register = Make.Input("RegisterName", registration.transform);
            login.emailField_Register = Make.Input("RegisterEmail", registration.transform);
            login.passwordField_Register = Make.Input("RegisterPassword", registration.transform);
            Make.Button("Register", registration.transform, login.AnonymousRegistrationLogin);
            Make.Button("AddLogin", registration.transform, login.RegisterUser);

            login.emailField_Login = Make.Input("LoginEmail", loginPanel.transform);
            login.passwordField_Login = Make.Input("LoginPassword", loginPanel.transform);
            Make.Button("Login", loginPanel.transform, login.Login);

            // The developers' logins, beside both panels; their accounts' passwords are placeholders.
            GameObject devLogin = Make.Ui("DevLogin", ui);
            Make.Button("LoginAs_dalvinia", devLogin.transform, login.LoginAs_dalvinia);
            Make.Button("LoginAs_tester", devLogin.transform, login.LoginAs_tester);
            Make.Button("LoginAs_noname", devLogin.transform, login.LoginAs_noname);
            Make.Button("LoginAs_Cookie", devLogin.transform, login.LoginAs_Cookie);
            Make.Button("LoginAs_Cat", devLogin.transform, login.LoginAs_Cat);

            login.uiError = Make.Ui("Error", ui, false);
            login.textErrorInfo = Make.Text("ErrorInfo", login.uiError.transform);
            login.textErrorId = Make.Text("ErrorId", login.uiError.transform);
            Make.Fill(login, "nameText", "idText", "!uiConnectingCenter", "!uiLoadingCorner", "!uiLoadingCenter");

            // The demo level without an account: its loader, with the loading screen that lives on over
            // the load, wakes when the demo is asked for (its Awake keeps it and fits the resolution).
            var demo = Make.Add<LoadDemoLevel>("DemoLoader", null, false);
            demo.levelName = DemoScene.Name;
            demo.mainScreen = canvas.gameObject;
            demo.loadingScreen = Make.Canvas("DemoLoadingScreen", demo.transform, false).gameObject;
            Make.Text("DemoLoadingText", demo.loadingScreen.transform, "Loading the demo...");
            Make.Button("PlayDemo", ui, () => { demo.gameObject.SetActive(true); demo.LoadLevel(); });
        }
    }
}
