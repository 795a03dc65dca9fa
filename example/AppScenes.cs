/*
 * Builds the app's two scenes and their prefabs in code, then fills each component's serialized
 * fields by reflection. Register applies the settings and empties Roots. It then builds every
 * prefab into the static fields, and registers scene 0 to build the loader and scene 1 to build
 * the main UI. The prefabs must exist before BuildMain runs, because it reads those static fields.
 * Every top-level object goes through Root, so Roots lists all of them; TextScreen reads the
 * screen from that list and destroys the objects on quit. Set fails with MissingFieldException
 * when a field name is not found, so a renamed field fails while the scene is being built.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using WelveRa;
using WelveRa.Interaction;
using WelveRa.Services.Mail;
using WelveRa.Services.MixedReality;
using WelveRa.Services.Multiuser;
using WelveRa.UI;
using WelveRa.UI.CaseView;
using WelveRa.UI.CategoryView;
using WelveRa.UI.EquirectangularView;
using WelveRa.UI.ExplorationView;
using WelveRa.UI.ExplorationView.ElementButtons;
using WelveRa.UI.GeoPositionView;
using WelveRa.UI.NavigationView;

namespace Example
{
    /// <summary>
    /// What the engine does when it loads the app's two scenes: the objects, their components and the
    /// serialized fields the code reads (art left blank), plus the prefabs they point at.
    /// </summary>
    public static class AppScenes
    {
        /// <summary>
        /// This equals the line Snapshot prints for a non-empty Text named Loading ("text " + name
        /// + ": "). Settle keeps running frames while any snapshot line contains it, which is as
        /// long as the loader's label is visible.
        /// </summary>
        public const string LoadingText = "text Loading:";

        /// <summary>
        /// The root objects of the loaded scenes, which hold every piece of UI.
        /// </summary>
        public static readonly List<GameObject> Roots = new List<GameObject>();

        /// <summary>
        /// These are prefab objects filled by BuildPrefabs. They stay null until Register has run.
        /// BuildMain and some other prefabs read them; for example, _avatar is handed to both the
        /// navigation view and the exploration view.
        /// </summary>
        private static GameObject _categoryButton, _caseButton, _layerToggle, _infoButton, _navigationButton,
            _equirectangularButton, _infoDisplay, _poster, _avatar, _viewSphere;

        /// <summary>
        /// The order matters. Settings are applied, Roots is reset and the prefabs are built before
        /// either scene builder is registered, because the builders read the prefab fields when
        /// they run, not when they are registered.
        /// </summary>
        public static void Register(AppSettings settings)
        {
            // Apply pushes the addresses, paths and device values into static settings, so they
            // are in place before any prefab or scene object is created.
            settings.Apply();
            // Clearing the list means a second Register no longer tracks roots left from an
            // earlier run.
            Roots.Clear();
            BuildPrefabs();
            // Program loads index 0 first. Both lambdas ignore their scene argument.
            Host.RegisterScene(0, "Loader", scene => BuildLoader());
            Host.RegisterScene(1, "Main", scene => BuildMain(settings));
        }

        /// <summary>
        /// The loader scene has two roots: a canvas holding a LoadingScreen with one label, and an
        /// object carrying MainLoader.
        /// </summary>
        private static void BuildLoader()
        {
            var canvas = Root(Ui("LoaderCanvas", null));
            var loading = Ui<LoadingScreen>("LoadingScreen", canvas.transform);
            // The label is named "Loading" and its text is not empty, so Snapshot prints "text
            // Loading: Loading...". That line contains LoadingText and holds Settle back while it
            // shows.
            Label("Loading", loading.transform, "Loading...");
            Root(new GameObject("MainLoader")).AddComponent<MainLoader>();
        }

        /// <summary>
        /// Builds, in order, the camera, the marker object, the canvas with every view, the top
        /// bar, the disclaimer, the EventSystem and finally Main. Each view under Content is
        /// created inactive and so stays out of Snapshot until something activates it.
        /// </summary>
        private static void BuildMain(AppSettings settings)
        {
            var camera = Root(new GameObject("Camera"));
            camera.tag = "MainCamera";
            camera.transform.position = new Vector3(0f, 10f, -20f);
            camera.AddComponent<Camera>();
            camera.AddComponent<ExplorationCamera>();

            // TextScreen.Visible finds this object by type and adds its active model to the roots
            // it reads.
            Root(new GameObject("UniversalMarkerObject")).AddComponent<UniversalMarkerObject>();

            var canvas = Root(Ui("Canvas", null)).transform;
            // Places the canvas at the centre of the screen in pixels. The default 1080 by 1920
            // screen gives (540, 960, 0).
            canvas.position = new Vector3(settings.ScreenWidth / 2f, settings.ScreenHeight / 2f, 0f);
            var userInterface = canvas.gameObject.AddComponent<UserInterface>();
            var background = Ui<BackgroundHandler>("Background", canvas);
            // Set returns its target, which lets the calls chain. Here it stores a new CanvasGroup
            // from the same object in the private field _cover.
            background.Set("_cover", background.gameObject.AddComponent<CanvasGroup>());

            var content = Ui("Content", canvas).transform;
            // The third argument false creates the view inactive. The login sprite is cut from a
            // blank 1 by 1 texture, with its rect covering the whole texture and its pivot at the
            // corner.
            var categoryView = Ui<CategoryView>("CategoryView", content, false)
                .Set("_topbarTitle", "Categories")
                .Set("_categoryButtonPrefab", _categoryButton)
                .Set("_loginButtonSprite", Sprite.Create(new Texture2D(1, 1, TextureFormat.RGBA32, false), new Rect(0, 0, 1, 1), Vector2.zero));
            // Both containers are children of the category view itself.
            categoryView.Set("_leftContainer", Ui("Left", categoryView.transform).transform)
                .Set("_rightContainer", Ui("Right", categoryView.transform).transform);

            var login = Ui<LoginView>("LoginView", content, false);
            // The guest password comes from settings. The category view is handed over so the
            // login view holds a reference to it.
            login.Set("_emailField", Ui<InputField>("Email", login.transform))
                .Set("_passwordField", Ui<InputField>("Password", login.transform))
                .Set("_loginButton", Btn("LogIn", login.transform))
                .Set("_guestButton", Btn("Guest", login.transform))
                .Set("_messageText", Label("Message", login.transform))
                .Set("_guestPassword", settings.GuestPassword)
                .Set("_categoryView", categoryView);
            userInterface.Set("_loginView", login);

            // The popup and all its buttons sit under an inactive object, so none of them is
            // listed until the popup is activated.
            var caseView = Ui<CaseView>("CaseView", content, false);
            caseView.gameObject.AddComponent<ScrollRect>();
            var popup = Ui("Popup", caseView.transform, false).transform;
            caseView.Set("_caseButtonPrefab", _caseButton)
                .Set("_contentTransform", Ui("Cases", caseView.transform).transform)
                .Set("_popupPanel", popup.gameObject)
                .Set("_popupText", Label("PopupText", popup))
                .Set("_popupConfirmButton", Btn("PopupConfirm", popup))
                .Set("_popupCancelButton", Btn("PopupCancel", popup))
                .Set("_popupOKButton", Btn("PopupOK", popup));

            var equirectangularView = Ui<EquirectangularView>("EquirectangularView", content, false)
                .Set("_topbarTitle", "360")
                .Set("_equirectangularViewSpherePrefab", _viewSphere);
            // The view component and the Button share one object. The tap command finds the button
            // by that object's name, here Back360.
            Ui<BackButton>("Back360", equirectangularView.transform).gameObject.AddComponent<Button>();
            Ui<CardboardToggleButton>("Cardboard360", equirectangularView.transform).gameObject.AddComponent<Button>();

            var navigationView = Ui<NavigationView>("NavigationView", content, false);
            navigationView.Set("_topbarTitle", "Walk-through")
                .Set("_avatarPrefab", _avatar)
                .Set("_infoElementPosterHandler", Ui<InfoElementPosterHandler>("Posters", navigationView.transform).Set("_infoElementPosterPrefab", _poster))
                .Set("_pointerToggle", Ui<Toggle>("Pointer", navigationView.transform));
            Ui<CardboardToggleButton>("CardboardWalk", navigationView.transform).gameObject.AddComponent<Button>();

            var geoView = Ui<GeoPositionView>("GeoPositionView", content, false);
            geoView.Set("_topbarTitle", "Location")
                .Set("_addressText", Label("Address", geoView.transform))
                .Set("_distanceText", Label("Distance", geoView.transform));

            // e is the exploration view's transform, and the children built below hang from it.
            var exploration = Ui<ExplorationView>("ExplorationView", content, false);
            var e = exploration.transform;
            var geoButton = Ui<GeoPositionButton>("GeoPositionButton", e);
            geoButton.gameObject.AddComponent<Button>();
            var layers = Ui<LayerSelection>("LayerSelection", e);
            var layerList = Ui<LayoutElement>("LayerList", layers.transform);
            // _scrollViewLayoutElement and _contentRect point at the same LayerList object, the
            // first as its LayoutElement and the second as its transform.
            layers.Set("_layerTogglePrefab", _layerToggle)
                .Set("_expandToggle", Ui<Toggle>("Layers", layers.transform))
                .Set("_scrollViewLayoutElement", layerList)
                .Set("_contentRect", layerList.transform);
            var elementButtons = Ui<ElementButtonHandler>("ElementButtons", e);
            var infoDisplays = Ui<InfoElementDisplayHandler>("InfoDisplays", e);
            var line = Ui<InfoElementLineHandler>("InfoLine", infoDisplays.transform);
            // Ui adds a RectTransform to every node it creates, so this cast holds.
            line.Set("_lineRectTransform", (RectTransform)Ui("Line", line.transform).transform);
            infoDisplays.Set("_infoElementLineHandler", line).Set("_infoElementDisplayPrefab", _infoDisplay);
            elementButtons.Set("_infoElementDisplayHandler", infoDisplays)
                .Set("_navigationView", navigationView)
                .Set("_equirectangularView", equirectangularView)
                .Set("_equirectangularButton", _equirectangularButton)
                .Set("_infoLocationButton", _infoButton)
                .Set("_viewLocationButton", _navigationButton);
            // The Toggle is added after AugmentedRealityToggle, on the same object.
            var arToggle = Ui<AugmentedRealityToggle>("AR", e).Set("_elementButtonHandler", elementButtons);
            arToggle.gameObject.AddComponent<Toggle>();
            Ui<CardboardToggleButton>("CardboardAR", e).gameObject.AddComponent<Button>();
            var prompt = Ui<MarkerEmailPrompt>("MarkerEmailPrompt", e, false);
            prompt.Set("_addressField", Ui<InputField>("MarkerAddress", prompt.transform))
                .Set("_sendButton", Btn("MarkerSend", prompt.transform))
                .Set("_closeButton", Btn("MarkerClose", prompt.transform))
                .Set("_statusText", Label("MarkerStatus", prompt.transform))
                .Set("_smtpProfile", new SmtpProfile(settings.SmtpHost, settings.SmtpPort, false, "noreply@demo.example"));
            var sendMarker = Ui<MenuElement>("SendARMarker", e);
            // nameof ties the method name to ExplorationView at compile time, but PersistentCall
            // looks the method up by that string when it wakes.
            Wire(sendMarker.gameObject.AddComponent<Button>(), exploration, nameof(ExplorationView.ShowARMarkerSendPopup));
            exploration.Set("_geoPositionButton", geoButton)
                .Set("_layerSelection", layers)
                .Set("_augmentedRealityToggle", arToggle)
                .Set("_elementButtonHandler", elementButtons)
                .Set("_markerEmailPrompt", prompt)
                .Set("_geoPositionView", geoView)
                .Set("_trackingHintText", Label("TrackingHint", e, "Point the camera at the marker."))
                .Set("_sendARMarkerButton", sendMarker)
                .Set("_avatarPrefab", _avatar);

            var topBar = Ui<TopbarMenu>("TopBar", canvas);
            var back = Ui<BackButton>("Back", topBar.transform);
            back.gameObject.AddComponent<Button>();
            var loginButton = Btn("LoginIcon", topBar.transform);
            // The login icon starts hidden. The top bar receives it as its alternative back
            // button, and the same object gets an Image for the icon.
            loginButton.gameObject.SetActive(false);
            topBar.Set("_title", Label("Title", topBar.transform))
                .Set("_backButton", back)
                .Set("_alternativeBackButton", loginButton)
                .Set("_alternativeBackButtonIcon", loginButton.gameObject.AddComponent<Image>());

            // The disclaimer's fields are public, so they are assigned directly instead of through
            // Set. It is handed the content and top bar objects.
            var disclaimer = Ui<DisclaimerView>("Disclaimer", canvas);
            disclaimer.TickBox1 = Ui<Toggle>("TickBox1", disclaimer.transform);
            disclaimer.TickBox2 = Ui<Toggle>("TickBox2", disclaimer.transform);
            disclaimer.AcceptButton = Btn("Accept", disclaimer.transform);
            disclaimer.ContentView = content.gameObject;
            disclaimer.TopBar = topBar.gameObject;

            Root(new GameObject("EventSystem")).AddComponent<EventSystem>();

            // Main and InternetConnectivityTest are created last, after every object and field
            // above is in place.
            var main = Root(new GameObject("Main"));
            main.AddComponent<Main>();
            main.AddComponent<InternetConnectivityTest>();
        }

        /// <summary>
        /// Builds each prefab from Host.NewPrefab, gives it a RectTransform and its components, and
        /// keeps the root object in a static field. Every button is wired through a PersistentCall
        /// component, so each instantiated copy carries the wiring as component fields.
        /// </summary>
        private static void BuildPrefabs()
        {
            var categoryButton = Prefab<CategoryButton>("CategoryButton");
            categoryButton.Set("_headerText", Label("Category", categoryButton.transform));
            // Tapping the button calls SelectCategory on the same prefab's CategoryButton.
            Wire(categoryButton.gameObject.AddComponent<Button>(), categoryButton, nameof(CategoryButton.SelectCategory));
            _categoryButton = categoryButton.gameObject;

            var caseButton = Prefab<CaseButton>("CaseButton");
            var c = caseButton.transform;
            Wire(caseButton.gameObject.AddComponent<Button>(), caseButton, nameof(CaseButton.SelectCase));
            var header = Ui("HeaderGroup", c).transform;
            var dialogue = Ui("DownloadDialogue", c, false).transform;
            // Both buttons call HideDownloadDialogue, with Download passing true and NoDownload
            // passing false. PersistentCall hands over the bool only when the method takes a
            // parameter.
            Wire(Btn("Download", dialogue), caseButton, nameof(CaseButton.HideDownloadDialogue), true);
            Wire(Btn("NoDownload", dialogue), caseButton, nameof(CaseButton.HideDownloadDialogue));
            var downloader = Ui("Downloader", c, false).transform;
            Label("Downloading", downloader, "Downloading...");
            Ui<Image>("Progress", downloader);
            var delete = Btn("Delete", c);
            Wire(delete, caseButton, nameof(CaseButton.DeleteCase));
            // The curve eases in and out from (0, 0) to (1, 1).
            caseButton.AnimationCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
            caseButton.Set("_image", c.gameObject.AddComponent<Image>())
                .Set("_header", Label("CaseName", header))
                .Set("_description", Label("Description", header))
                .Set("_headerGroup", header.gameObject)
                .Set("_downloadDialogue", dialogue.gameObject)
                .Set("_downloader", downloader.gameObject)
                .Set("_downloadFinished", Label("Downloaded", c, "Downloaded").gameObject)
                .Set("_deleteButton", delete.gameObject)
                .Set("_indicatorIsCached", Indicator("Cached", c))
                .Set("_indicatorAR", Indicator("AR", c))
                .Set("_indicatorVR", Indicator("VR", c))
                .Set("_indicator360", Indicator("360", c))
                .Set("_indicatorGPS", Indicator("GPS", c))
                .Set("_privateAccessImage", Label("Private", c, "Private").gameObject.AddComponent<Image>());
            _caseButton = caseButton.gameObject;

            // The Toggle sits on the prefab root, and the LayerToggle component is added next to
            // it.
            var layerToggle = Prefab<Toggle>("LayerToggle");
            layerToggle.gameObject.AddComponent<LayerToggle>().Set("_title", Label("Layer", layerToggle.transform));
            _layerToggle = layerToggle.gameObject;

            // Each of these three prefabs is a Button with the given ElementButtonBase subtype on
            // the same object.
            _infoButton = ElementButton<InfoElementButton>("InfoElementButton");
            _navigationButton = ElementButton<NavigationElementButton>("NavigationElementButton");
            _equirectangularButton = ElementButton<EquirectangularElementButton>("EquirectangularElementButton");

            var infoDisplay = Prefab<Button>("InfoDisplay");
            infoDisplay.gameObject.AddComponent<InfoElementDisplay>()
                .Set("_header", Label("InfoHeader", infoDisplay.transform))
                .Set("_body", Label("InfoBody", infoDisplay.transform));
            _infoDisplay = infoDisplay.gameObject;

            var poster = Prefab<InfoElementPoster>("Poster");
            poster.Set("_header", Label("PosterHeader", poster.transform)).Set("_body", Label("PosterBody", poster.transform));
            _poster = poster.gameObject;

            // The head transform is shared by the Avatar and its AvatarPointer. The name tag's
            // Text is created with empty text, so Snapshot skips it until that text is set.
            var avatar = Prefab<Avatar>("Avatar");
            var a = avatar.transform;
            var head = Ui<Renderer>("Head", a).transform;
            var tag = Ui<AvatarNameTag>("NameTag", a);
            tag.Set("_text", tag.gameObject.AddComponent<Text>());
            var pointer = Ui<AvatarPointer>("Pointer", a);
            pointer.Set("_headTransform", head)
                .Set("_lineRenderer", pointer.gameObject.AddComponent<LineRenderer>())
                .Set("_pointerEnd", Ui("PointerEnd", pointer.transform).transform);
            avatar.gameObject.AddComponent<Rigidbody>();
            avatar.Set("_headTransform", head)
                .Set("_headSet", Ui("HeadSet", head).gameObject)
                .Set("_bodyTransform", Ui<Renderer>("Body", a).transform)
                .Set("_avatarNameTag", tag)
                .Set("_avatarPointer", pointer);
            _avatar = avatar.gameObject;

            var sphere = Prefab<Renderer>("ViewSphere");
            sphere.gameObject.AddComponent<EquirectangularViewSphere>();
            _viewSphere = sphere.gameObject;
        }

        /// <summary>
        /// Returns the GameObject, not the component, because callers store prefab objects.
        /// </summary>
        private static GameObject ElementButton<T>(string name) where T : ElementButtonBase
        {
            var button = Prefab<Button>(name);
            button.gameObject.AddComponent<T>();
            return button.gameObject;
        }

        /// <summary>
        /// Adds a RectTransform before T, then returns the new T rather than the object.
        /// </summary>
        private static T Prefab<T>(string name) where T : Component
        {
            var prefab = Host.NewPrefab(name);
            prefab.AddComponent<RectTransform>();
            return prefab.AddComponent<T>();
        }

        /// <summary>
        /// Records a top-level object so TextScreen can walk it and destroy it on quit, then
        /// returns it unchanged.
        /// </summary>
        private static GameObject Root(GameObject root)
        {
            Roots.Add(root);
            return root;
        }

        /// <summary>
        /// SetParent with false keeps the node's local position, rotation and scale rather than its
        /// world pose. A null parent leaves the node at the top level. Passing active false hides
        /// the node together with all its children, and TextScreen skips the whole subtree.
        /// </summary>
        private static GameObject Ui(string name, Transform parent, bool active = true)
        {
            var node = new GameObject(name);
            node.AddComponent<RectTransform>();
            node.transform.SetParent(parent, false);
            node.SetActive(active);
            return node;
        }

        private static T Ui<T>(string name, Transform parent, bool active = true) where T : Component
        {
            return Ui(name, parent, active).AddComponent<T>();
        }

        /// <summary>
        /// The empty default text keeps a label out of Snapshot until something writes to it. For
        /// example, Label("Message", ...) is not listed while its text is "".
        /// </summary>
        private static Text Label(string name, Transform parent, string text = "")
        {
            var label = Ui<Text>(name, parent);
            label.text = text;
            return label;
        }

        private static Button Btn(string name, Transform parent)
        {
            return Ui<Button>(name, parent);
        }

        /// <summary>
        /// The label's text is set to its own name, so Indicator("AR", c) is listed as "text AR:
        /// AR".
        /// </summary>
        private static MenuElement Indicator(string name, Transform parent)
        {
            return Label(name, parent, name).gameObject.AddComponent<MenuElement>();
        }

        /// <summary>
        /// Stores the button, target, method name and argument in a PersistentCall on the button's
        /// own object. PersistentCall.Awake resolves the method by name and adds the click
        /// listener. The argument is passed only when the method has parameters.
        /// </summary>
        private static void Wire(Button button, MonoBehaviour target, string method, bool argument = false)
        {
            var call = button.gameObject.AddComponent<PersistentCall>();
            call.Button = button;
            call.Target = target;
            call.Method = method;
            call.Argument = argument;
        }

        /// <summary>
        /// Sets a serialized field (private ones included) as the scene file would.
        /// </summary>
        private static T Set<T>(this T target, string field, object value) where T : Component
        {
            // Walks from the runtime type up through each base type, using DeclaredOnly at each
            // step. A private field declared on a base class is not returned by GetField on the
            // derived type, so it is found only at the level that declares it.
            for (var type = target.GetType(); type != null; type = type.BaseType)
            {
                var info = type.GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public |
                                                System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly);
                if (info != null)
                {
                    // SetValue throws ArgumentException when the value's type does not fit the
                    // field.
                    info.SetValue(target, value);
                    return target;
                }
            }

            // Reached only when no type in the chain declares the field. The exception names the
            // runtime type and the field.
            throw new System.MissingFieldException(target.GetType().Name, field);
        }
    }
}
