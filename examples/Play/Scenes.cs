// The host's part: builds, for each scene name the code loads, the objects its scripts reference,
// with blank placeholder art. The engine would load these from scene files.
using System;
using System.Collections.Generic;
using Jalvanor.Thylacine.Commons.View;
using UnityEngine;
using static Play.Kit;

namespace Play
{
    public static class Scenes
    {
        public static readonly PET[] Pets = (PET[])Enum.GetValues(typeof(PET));
        public static readonly ROOM[] PetRooms = { ROOM.PET_SHOP, ROOM.DAY_CAMP, ROOM.DAY_SPA, ROOM.BEDROOM, ROOM.ROOF };

        /// <summary>The layer of the map's room buttons, which zooming into a room hides.</summary>
        const int MapLayer = 8;

        public static void Register()
        {
            Engine.RegisterScene("scene_LPS_init", Init);
            Engine.RegisterScene("scene_LPS_start_menu", StartMenu);
            Engine.RegisterScene("scene_LPS_characterSelect", CharacterSelect);
            Engine.RegisterScene("scene_LPS_game", Map);
            Engine.RegisterScene("scene_LPS_pet_shop", () => Room<LPSPetShopScene>(ROOM.PET_SHOP, ITEM.HAT, ITEM.CLOCK, ITEM.MILKSHAKE));
            Engine.RegisterScene("scene_LPS_day_camp", () => Room<LPSDayCampScene>(ROOM.DAY_CAMP, ITEM.GIFT, ITEM.BAG, ITEM.MILKSHAKE));
            Engine.RegisterScene("scene_LPS_day_spa", () => Room<LPSDaySpaScene>(ROOM.DAY_SPA, ITEM.LANTERN, ITEM.CAKE, ITEM.MILKSHAKE));
            Engine.RegisterScene("scene_LPS_blythe_bedroom", () => Room<LPSBlytheBedroomScene>(ROOM.BEDROOM, ITEM.HAT, ITEM.LANTERN, ITEM.MILKSHAKE));
            Engine.RegisterScene("scene_LPS_roof", () => Room<LPSRoofScene>(ROOM.ROOF, ITEM.CAKE, ITEM.CLOCK, ITEM.BAG, ITEM.MILKSHAKE));
            Engine.RegisterScene("scene_LPS_food_shop", FoodShop);
            Engine.RegisterScene("scene_LPS_shake", Shake);
            InfoScenes.Register();
        }

        /// <summary>
        /// The pets, the pet rooms, InfoSingleton and MyExtension live under _inits, which is kept
        /// across loads.
        /// </summary>
        static void Init()
        {
            GameObject inits = Obj("_inits", null);
            InfoSingleton info = inits.AddComponent<InfoSingleton>();
            foreach (string font in new[] { "_fntCtrlText", "_fntItemText", "_fntDescText", "_fntAppPlayText", "_fntSkipText" })
            {
                Set(info, font, new FontData { _fntData = Font });
            }
            info._colBase = new Color(0.2f, 0.6f, 1f);
            info._colAccent = new Color(1f, 0.4f, 0.7f);
            info._colCtrlSelected = new Color(1f, 0.4f, 0.7f);
            info._colCtrlDeSelected = new Color(0.8f, 0.8f, 0.8f);
            info._colCtrlTextSelected = Color.white;
            info._colCtrlTextDeSelected = Color.black;
            info._colItem = new Color(0.9f, 0.9f, 1f);
            info._colItemText = Color.black;
            info._colDescText = Color.black;
            Add<MyExtension>("MyExtension", inits.transform);

            LPSInitScene scene = Add<LPSInitScene>("Init", null);
            scene._inits = inits;
            foreach (PET type in Pets)
            {
                LPSPet pet = Add<LPSPet>("Pet_" + type, inits.transform);
                pet._petType = type;
                scene._pets.Add(pet);
            }
            foreach (ROOM type in PetRooms)
            {
                LPSRoom room = Add<LPSRoom>("Room_" + type, inits.transform);
                room._roomType = type;
                scene._rooms.Add(room);
            }
        }

        static void StartMenu()
        {
            MainCamera("Main Camera", null);
            LPSStartMenu menu = Add<LPSStartMenu>("StartMenu", null);
            menu.playBtn = Button("PlayButton", menu.transform, menu.gameObject, "StartGameClick", 0, -0.2f).gameObject;
            Label("Label", menu.playBtn.transform, "btn_play");
            menu.rulesBtn = Button("GameGuideButton", menu.transform, menu.gameObject, "GameGuideClick", 0, -0.5f).gameObject;
            Label("Label", menu.rulesBtn.transform, "btn_guide");
            Button("ShuffleButton", menu.transform, menu.gameObject, "ShuffleClick", 0, -0.8f);
            menu.demoExpired = Label("DemoExpired", menu.transform, "");
            menu.demoExpired.gameObject.SetActive(false);

            // The first-run screen is part of the scene only until it has been shown once.
            if (FirstRunScreen.ShowFirstRunscreen)
            {
                FirstRunScreen first = Add<FirstRunScreen>("FirstRunScreen", null);
                Label("Message", first.transform, "lbl_firstrun", 0, 0.3f);
                Button("FirstRunGuide", first.transform, first.gameObject, "ToInfoScreen", -0.4f, -0.3f);
                Button("FirstRunPlay", first.transform, first.gameObject, "ToGameScreen", 0, -0.3f);
                Button("FirstRunBack", first.transform, first.gameObject, "BackClick", 0.4f, -0.3f);
            }
            InfoScenes.Tutorial();
        }

        static GameObject SlotButton(string name, Transform parent, GameObject target, string method, string label, float x, float y)
        {
            GameObject slot = Button(name, parent, target, method, x, y, null).gameObject;
            Sprite("character", slot.transform, "blank");
            Label("Label", slot.transform, label);
            Sprite("Background", slot.transform, "playerSelect");
            return slot;
        }

        /// <summary>The popup: its button sends method to target; Close sends ToGameScene to the popup.</summary>
        static LPSPopup Popup(GameObject target, string method)
        {
            LPSPopup popup = Add<LPSPopup>("Popup", null);
            popup.Visuals = Obj("Visuals", popup.transform, 0, 0, false);
            popup._popupImage = Sprite("Image", popup.Visuals.transform, "blank", 0, 0.3f);
            popup._title = Label("Title", popup.Visuals.transform, "", 0, 0.1f);
            popup._message = Label("Message", popup.Visuals.transform, "", 0, -0.1f);
            Button("PopupButton", popup.Visuals.transform, target, method, 0, -0.4f);
            Button("PopupClose", popup.Visuals.transform, popup.gameObject, "ToGameScene", 0.5f, 0.5f);
            return popup;
        }

        static void CharacterSelect()
        {
            tk2dCamera cam = MainCamera("Main Camera", null);
            LPSCharacterSelectScene scene = Add<LPSCharacterSelectScene>("CharacterSelect", null);
            GameObject go = scene.gameObject;
            scene._camera = cam;
            scene._layerMask = 1 << MapLayer;
            scene._background = Sprite("Background", null, "blank", -0.75f).gameObject;
            scene._selectPlayer = Obj("SelectPlayer", null);
            scene._selectCharacter = Obj("SelectCharacter", null, 2f);
            Transform players = scene._selectPlayer.transform;
            scene._playerOneIndicator = SlotButton("Player1", players, go, "ToSelectCharacter", "btn_player1", -0.3f, 0.3f);
            scene._playerTwoIndicator = SlotButton("Player2", players, go, "ToSelectCharacter", "btn_player2", 0.3f, 0.3f);
            scene._playerThreeIndicator = SlotButton("Player3", players, go, "ToSelectCharacter", "btn_player3", -0.3f, -0.1f);
            scene._playerFourIndicator = SlotButton("Player4", players, go, "ToSelectCharacter", "btn_player4", 0.3f, -0.1f);
            scene._startButtonIndicator = Button("StartButton", players, go, "StartGame", 0, -0.6f, null).gameObject;
            Sprite("Background", scene._startButtonIndicator.transform, "player_indicator");
            Label("Label", scene._startButtonIndicator.transform, "btn_start");

            Transform avatars = scene._selectCharacter.transform;
            tk2dUIItem[] buttons = new tk2dUIItem[4];
            for (int i = 0; i < 4; i++)
            {
                buttons[i] = Button("Avatar" + (i + 1), avatars, go, "SelectCharacter", -0.45f + 0.3f * i, 0, null);
                Sprite("character", buttons[i].transform, "Avatar_" + (i + 1));
            }
            scene._characterOne = buttons[0];
            scene._characterTwo = buttons[1];
            scene._characterThree = buttons[2];
            scene._characterFour = buttons[3];
            Button("BackButton", null, go, "BackClick", -0.6f, 0.9f);
            Button("InfoButton", null, go, "InfoClick", 0.6f, 0.9f);

            scene._xRay = Obj("XRay", null, 0, 0, false);
            tk2dClippedSprite xRaySprite = Add<tk2dClippedSprite>("XRaySprite", scene._xRay.transform);
            xRaySprite.Collection = Atlas;
            xRaySprite.SetSprite("blank");
            scene._popup = Popup(go, "StartRealGame");
            Button("FlyThroughButton", scene._popup.Visuals.transform, go, "StartRealGameTEMP", -0.5f, 0.5f);

            XrayAnimation anim = Add<XrayAnimation>("XrayAnimation", null);
            anim._camera = cam;
            anim._layerMask = 1 << MapLayer;
            anim._xRaySprite = xRaySprite;
            anim._cameraPath = new[] { Obj("Path1", null, 0.3f, 0.2f).transform, Obj("Path2", null, -0.3f, 0.2f).transform, Obj("Path3", null, 0, -0.3f).transform };
            scene._anim = anim;
        }

        static void Map()
        {
            tk2dCamera cam = MainCamera("Main Camera", null);
            LPSGameScene scene = Add<LPSGameScene>("Game", null);
            GameObject go = scene.gameObject;
            scene._camera = cam;
            scene._layerMask = 1 << MapLayer;
            scene._background = Sprite("Background", null, "blank").gameObject;

            // The spawner walks with the camera and reveals the footprints on the way to the
            // food shop.
            scene._spawner = Add<LPSSpawner>("Spawner", cam.transform);
            BoxCollider trigger = scene._spawner.gameObject.AddComponent<BoxCollider>();
            trigger.isTrigger = true;
            trigger.size = new Vector3(0.1f, 0.1f, 100f);
            scene._footprintContainer = Obj("Footprints", null);
            for (int i = 0; i < 5; i++)
            {
                tk2dSprite print = Sprite("Footprint" + (i + 1), scene._footprintContainer.transform, "blank", 0.1f * (i + 1), 0);
                print.gameObject.tag = "spawnable";
                print.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.05f, 0.05f, 0.1f);
            }

            scene._lightsContainer = Obj("Lights", null);
            string[] handlers = { "PetShopClick", "DayCampClick", "DaySpaClick", "BedroomClick", "RoofClick" };
            for (int i = 0; i < PetRooms.Length; i++)
            {
                float x = -0.5f + 0.25f * i;
                LPSLightsView light = Sprite("Light_" + PetRooms[i], scene._lightsContainer.transform, "blank", x, 0.5f).gameObject.AddComponent<LPSLightsView>();
                light._roomType = PetRooms[i];
                tk2dUIItem room = Button(handlers[i].Replace("Click", ""), null, go, handlers[i], x, 0.5f);
                room.gameObject.layer = MapLayer;
            }

            scene._playerIndicator = Obj("PlayerIndicator", null, -0.5f, -0.8f);
            scene._avatarImage = Sprite("Avatar", scene._playerIndicator.transform, "blank");
            scene._avatarName = Label("PlayerName", scene._playerIndicator.transform, "", 0, -0.15f);
            scene.InfoButton = Button("InfoButton", null, go, "InfoClick", 0.6f, 0.9f);
            Button("BackButton", null, go, "BackClick", -0.6f, 0.9f);
            Button("HomeButton", null, go, "ToStartMenu", 0, 0.9f);

            scene._foodShopAnimation = Add<LPSFoodshopAnimation>("FoodShopAnimation", null, 0.55f, 0);
            scene._foodShopAnimation._duration = scene._walkTime;
        }

        static void Room<T>(ROOM type, params ITEM[] items) where T : LPSRoomView
        {
            MainCamera("Main Camera", null);
            T room = Add<T>("Room", null);
            GameObject go = room.gameObject;
            room._roomType = type;
            room._petCollection = Obj("Pets", null);

            LPSRunningPet runner = Sprite("RunningPet", null, "blank").gameObject.AddComponent<LPSRunningPet>();
            runner.gameObject.SetActive(false);
            for (int i = 0; i < Pets.Length; i++)
            {
                tk2dSprite sprite = Sprite(Pets[i].ToString(), room._petCollection.transform, "blank", -0.6f + 0.2f * i, -0.3f);
                LPSPetView view = sprite.gameObject.AddComponent<LPSPetView>();
                view._petType = Pets[i];
                view._runningPet = runner;
                MakeButton(view.gameObject, view.gameObject, "PetClick");
                Sprite("Eyes", view.transform, "blank", 0, 0.05f).gameObject.AddComponent<BlinkingEyes>().petName = Pets[i];
            }

            LanternPopup lantern = Engine.MakeAsset(new GameObject("LanternPopup")).AddComponent<LanternPopup>();
            lantern._lantern = Sprite("Lantern", lantern.transform, "lantern").transform;
            for (int i = 0; i < items.Length; i++)
            {
                string name = items[i].ToString().ToLowerInvariant();
                string title = char.ToUpper(name[0]) + name.Substring(1);
                LPSItem item = Sprite(title, null, name == "milkshake" ? "blank" : name, -0.5f + 0.25f * i, 0.3f).gameObject.AddComponent<LPSItem>();
                item._item = items[i];
                item.lanternPopup = lantern;
                MakeButton(item.gameObject, item.gameObject, "ItemClick");
            }

            Popup(go, "PopupCloseClick");
            Button("BackButton", null, go, "BackClick", -0.6f, 0.9f);
            Button("InfoButton", null, go, "InfoClick", 0.6f, 0.9f);
        }

        static void FoodShop()
        {
            MainCamera("Main Camera", null);
            LPSFoodShopScene shop = Add<LPSFoodShopScene>("FoodShop", null);
            shop._animation = Add<LPSFoodshopSitAnimation>("SitAnimation", null);
            Sprite("Pets", shop._animation.transform, "blank");
            Button("BackButton", null, shop.gameObject, "BackClick", -0.6f, 0.9f);
            Button("InfoButton", null, shop.gameObject, "InfoClick", 0.6f, 0.9f);
        }

        static void Shake()
        {
            MainCamera("Main Camera", null);
            LPSShakeScene scene = Add<LPSShakeScene>("Shake", null);
            scene._spiral = Sprite("Spiral", null, "blank").gameObject;
            scene._spiralRotationSpeed = 90;
            LPSPetShaker shaker = Add<LPSPetShaker>("PetShaker", null);
            for (int i = 0; i < 2; i++)
            {
                LPSShakePet pet = Sprite("ShakePet" + (i + 1), null, "blank", -0.4f + 0.8f * i, -0.5f).gameObject.AddComponent<LPSShakePet>();
                pet.PetShaker = shaker;
                Obj("ShakeTarget" + (i + 1), null, -0.2f + 0.4f * i, 0.2f);
            }
            LPSQUickStart back = Add<LPSQUickStart>("QuickStart", null);
            Button("BackButton", null, back.gameObject, "BackClick", -0.6f, 0.9f);
        }
    }
}
