// The host's part: the info screen (Scene_INST) with its prefabs, and the first-launch tutorial
// that the start menu spawns, with their blank placeholder art.
using System.Collections.Generic;
using Jalvanor.Thylacine.Commons.Util;
using Jalvanor.Thylacine.Commons.View;
using UnityEngine;
using static Play.Kit;

namespace Play
{
    public static class InfoScenes
    {
        public static void Register()
        {
            Engine.RegisterScene("Scene_INST", Info);
        }

        /// <summary>A prefab: built outside the scene, so it gets no life cycle until cloned.</summary>
        static GameObject Prefab(string name)
        {
            return Engine.MakeAsset(new GameObject(name));
        }

        static GameObject InstructionItem()
        {
            GameObject go = Prefab("InstItem");
            InstItem item = go.AddComponent<InstItem>();
            item._back = Sprite("Back", go.transform, "blank");
            item._icon = Sprite("Icon", go.transform, "blank");
            item._label = Label("Label", go.transform, "");
            MakeButton(go, go, "RunAction");
            go.AddComponent<ObscurableObjects>();
            return go;
        }

        static InstZoomedCard ZoomedCard()
        {
            GameObject go = Prefab("ZoomedCard");
            InstZoomedCard card = go.AddComponent<InstZoomedCard>();
            card._backRect = Sprite("BackRect", go.transform, "blank", 0, -0.6f).gameObject;
            card._lblDesc = Label("Description", go.transform, "", 0, -0.6f);
            card._anchorObject = Obj("ImageAnchor", go.transform, 0, 0.8f).transform;
            Button("CloseZoomedCard", go.transform, go, "CloseZoomedCard", 0.6f, 0.9f);
            go.AddComponent<ObscurableObjects>();
            return card;
        }

        static GameObject Card(InstZoomedCard zoomed)
        {
            GameObject go = Prefab("InstCard");
            InstCard card = go.AddComponent<InstCard>();
            card._back = Sprite("Back", go.transform, "blank");
            card._label = Label("Label", go.transform, "", 0, -0.1f);
            card._prefZoomedCard = zoomed;
            MakeButton(go, go, "OpenZoomedCard");
            go.AddComponent<ObscurableObjects>();
            return go;
        }

        static void Info()
        {
            MainCamera("Main Camera", null);
            InstMainSceneScript main = Add<InstMainSceneScript>("InstMain", null);
            GameObject go = main.gameObject;
            main._cameraBottom = Obj("CameraBottom", null, 0, -1f).transform;
            main._prefItem = InstructionItem();
            main._prefCard = Card(ZoomedCard());
            Button("BackButton", null, go, "GotoPrevScene", -0.6f, 0.9f);

            // Three panels side by side, moved by InstControl; the tabs select them.
            InstControl control = Add<InstControl>("InstControl", null, 0, 0);
            control._itemContainers = new List<GameObject>();
            control._ctrlElements = new List<GameObject>();
            string[] tabs = { "inst_tab_movies", "inst_tab_cards", "inst_tab_about" };
            for (int i = 0; i < tabs.Length; i++)
            {
                GameObject panel = Obj("Panel" + (i + 1), control.transform, i * 1.5f, -0.4f);
                control._itemContainers.Add(panel);
                GameObject tab = Button("Tab" + (i + 1), control.transform, control.gameObject, "SelectContainer", -0.4f + 0.4f * i, 0.75f).gameObject;
                Label("Label", tab.transform, tabs[i]);
                control._ctrlElements.Add(tab);
                Button("TabIcon" + (i + 1), control.transform, control.gameObject, "SelectContainer0" + (i + 1), -0.4f + 0.4f * i, 0.6f);
            }

            main._phInstructions = Obj("Instructions", control._itemContainers[0].transform, 0, 0.3f);
            main._scrllInstructions = main._phInstructions.AddComponent<tk2dUIScrollableArea>();
            main._phCards = Obj("Cards", control._itemContainers[1].transform, 0, 0.3f);
            main._scrllCards = main._phCards.AddComponent<tk2dUIScrollableArea>();
            Label("About", control._itemContainers[2].transform, "inst_about");

            CachingControl caching = Add<CachingControl>("CachingControl", control._itemContainers[0].transform);
            caching.MovieParent = main._phInstructions;
            caching.NoInternetPopup = Obj("NoInternetPopup", caching.transform, 0, 0, false);
            Label("Message", caching.NoInternetPopup.transform, "instNoInternet");
            Button("RetryButton", caching.NoInternetPopup.transform, caching.gameObject, "RetryConnection", 0, -0.2f);
            LocalizedButton download = Button("DownloadButton", caching.transform, caching.gameObject, "DownloadAllMovies", 0, -0.6f).gameObject.AddComponent<LocalizedButton>();
            download.background = download.GetComponent<tk2dSprite>();
            download.key = "instDownload";
            download.label = Label("label", download.transform, "instDownload").Label;
            caching.DownloadButton = download.gameObject;
            caching.baseColor = new tk2dBaseSprite[] { download.background };
            caching.accentColor = new tk2dBaseSprite[0];
            caching.baseTextColor = new tk2dBaseSprite[0];
            caching.accentTextColor = new tk2dBaseSprite[0];
            caching.TKbaseTextColor = new[] { download.label };
            caching.TKaccentTextColor = new tk2dTextMesh[0];
            caching.TMbaseTextColor = new TMPro.TextMeshPro[0];
            caching.TMaccentTextColor = new TMPro.TextMeshPro[0];
        }

        /// <summary>The tutorial spawner of the start menu, with its camera and control prefabs.</summary>
        public static void Tutorial()
        {
            AppPlaySpawner spawner = Add<AppPlaySpawner>("AppPlaySpawner", null);
            Obj("SpawnerChild", spawner.transform, 0, 0, false);

            GameObject camera = Prefab("AppPlayCamera");
            spawner._camera = camera.AddComponent<tk2dCamera>();
            spawner._camera.ScreenCamera.orthographicSize = 1f;

            GameObject go = Prefab("AppPlay");
            AppPlayControl control = go.AddComponent<AppPlayControl>();
            spawner._appPlay = control;
            control._textFile = Resources.Load<TextAsset>("AppPlay");
            control._minMove = 0.5f;
            go.AddComponent<BoxCollider>().size = new Vector3(1.5f, 2f, 0.1f);
            control._back = Sprite("Back", go.transform, "blank").gameObject;
            control._back.transform.localScale = new Vector3(7.5f, 10f, 1f);
            control._back.transform.localPosition = new Vector3(0, 0, 1f);
            control._frameContainer = Obj("Frames", go.transform);
            control._imageContainer = Add<AppPlayImages>("Images", go.transform, 0, 0);
            control._dotParent = Obj("Dots", go.transform, 0, -0.6f);
            control._dotPrototype = Sprite("Dot", go.transform, "blank").gameObject;
            MakeButton(control._dotPrototype, null, null);
            control._stroke = Sprite("Stroke", go.transform, "blank").gameObject;
            control._strokeObjects = new[] { Obj("StrokeCorner1", go.transform, -0.6f, 0.6f).transform, Obj("StrokeCorner2", go.transform, 0.6f, -0.4f).transform };
            control._textBackground = Obj("TextBackground", go.transform, 0, -0.8f);
            control._label = Label("Caption", control._textBackground.transform, "");
            control._playBtn = Button("TutorialPlay", go.transform, go, "PlayPressed", 0.5f, -0.8f).GetComponent<tk2dSprite>();
            control._startGameBtn = Button("TutorialStart", go.transform, go, "PlayPressed", 0, -0.8f);
            Label("Label", control._startGameBtn.transform, "btn_start_game");
            control._skipBtn = Button("TutorialSkip", go.transform, go, "SkipPressed", 0.6f, 0.9f);
            Label("Label", control._skipBtn.transform, "btn_skip");
            AppPlayFitToBounds fit = control._skipBtn.gameObject.AddComponent<AppPlayFitToBounds>();
            fit._boundObject = control._stroke;
            fit._anchorPosition = AppPlayFitToBounds.AnchorPosition.Top;
            control._cameraAnchorObjects = new[] { Add<tk2dCameraAnchor>("Anchor", go.transform) };
        }
    }
}
