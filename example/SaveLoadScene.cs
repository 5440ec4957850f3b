using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using Solnelix;
using Solnelix.Saving;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// The saving pieces the scenes hold: the hash caches the editor bakes into a scene (so a save
    /// made in one run finds the same objects when it is loaded), and the save and load panels
    /// (slot lists, the save-name dialogue, the load confirmation) with their buttons wired.
    /// </summary>
    public static class SaveLoadScene
    {
        #region Caches
        /// <summary>
        /// The InstanceCache of the scene being built, as the editor bakes it (GameSave.CacheInstances'
        /// rule): every object of the scene that saves something, tiles left out, gets a fixed hash
        /// _prefix + an id made from its place in the scene. Call it last in the scene's builder.
        /// </summary>
        public static void InstanceCache(string _prefix)
        {
            var cache = Wire.Add<InstanceCache>("InstanceCache");
            Scene scene = cache.gameObject.scene;
            foreach (GameObject root in scene.GetRootGameObjects())
            {
                if (root.name.Contains("Editor")) continue;
                foreach (Transform t in root.GetComponentsInChildren<Transform>(true))
                {
                    if (t.gameObject.CompareTag("Tile") || !t.gameObject.WillBeSerialized()) continue;
                    cache.UpdateReference(t.gameObject, _prefix, _prefix + Id(scene.name + "/" + PathOf(t)));
                }
            }
            Prefabs(scene);
        }

        /// <summary>
        /// The prefabs that the objects of _scene and the kept singletons point at (and those that
        /// these prefabs point at in turn), in the game's PrefabCache under fixed hashes, as the
        /// editor bakes it: a save links each prefab instance (an ability, an action, an objective's
        /// UI row) to its prefab's hash and a load instantiates that prefab again. A prefab made anew
        /// by a rebuilt scene takes over its hash.
        /// </summary>
        static void Prefabs(Scene _scene)
        {
            PrefabCache cache = Solnelix.Saving.PrefabCache.Instance;
            if (cache == null) return;
            var seen = new HashSet<GameObject>();
            var todo = new Queue<MonoBehaviour>(UnityEngine.Object.FindObjectsOfType<MonoBehaviour>());
            foreach (GameObject root in _scene.GetRootGameObjects())
                foreach (MonoBehaviour mb in root.GetComponentsInChildren<MonoBehaviour>(true)) todo.Enqueue(mb);
            while (todo.Count > 0)
            {
                MonoBehaviour mb = todo.Dequeue();
                if (mb == null) continue;
                for (Type t = mb.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        object value = f.GetValue(mb);
                        IEnumerable values = value is IEnumerable list && !(value is string) && !(value is Transform) ? list : new[] { value };
                        foreach (object v in values)
                        {
                            GameObject go = v is GameObject g ? g : v is Component c && c != null ? c.gameObject : null;
                            if (go == null || !go.IsPrefab() || !seen.Add(go)) continue;
                            Prefab(go);
                            foreach (MonoBehaviour inner in go.GetComponentsInChildren<MonoBehaviour>(true)) todo.Enqueue(inner);
                        }
                    }
                }
            }
        }

        /// <summary>Puts _prefab into the PrefabCache under its fixed hash (taking it over from a prefab of an earlier build).</summary>
        public static void Prefab(GameObject _prefab)
        {
            PrefabCache cache = Solnelix.Saving.PrefabCache.Instance;
            string hash = "P_" + Id(PrefabPath(_prefab.transform));
            cache.references.RemoveAll(k => k.hash == hash && k.reference != _prefab);
            cache.UpdateReference(_prefab, "P_", hash);
        }

        static string PrefabPath(Transform _t)
        {
            return _t.parent == null ? _t.name : PrefabPath(_t.parent) + "/" + _t.name;
        }

        /// <summary>The prefab cache on the campaign object: the mission prefabs with their fixed hashes (a save names its mission by it).</summary>
        public static void PrefabCache(GameObject _holder, IEnumerable<Mission> _missions)
        {
            var cache = _holder.AddComponent<PrefabCache>();
            foreach (Mission mission in _missions)
                cache.UpdateReference(mission.gameObject, "P_", "P_" + Id(mission.name));
        }

        static string PathOf(Transform _t)
        {
            string path = _t.name + "#" + _t.GetSiblingIndex();
            for (Transform p = _t.parent; p != null; p = p.parent) path = p.name + "#" + p.GetSiblingIndex() + "/" + path;
            return path;
        }

        /// <summary>A GUID made from _key: the same object gets the same hash in every run.</summary>
        static string Id(string _key)
        {
            using (var md5 = MD5.Create())
                return new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(_key))).ToString();
        }
        #endregion

        #region Pause menu
        /// <summary>
        /// The pause menu's save and load panels: its Save button opens the save panel, a Load
        /// button beside it opens the load panel.
        /// </summary>
        public static void PauseMenu(PauseMenu _pause)
        {
            Transform ui = _pause.ui.transform;
            GameObject save = SavePanel(ui);
            ((Button)typeof(PauseMenu).GetField("saveButton", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(_pause))
                .onClick.AddListener(() => save.SetActive(true));
            GameObject load = LoadPanel(ui);
            Wire.Button("Load", ui).onClick.AddListener(() => load.SetActive(true));
        }

        /// <summary>
        /// The save panel: the slot list (a row per save, newest first), New Save (a fresh slot),
        /// Save (asks for a name), the name dialogue with its Accept button, the empty-name and
        /// saved notices, and Back.
        /// </summary>
        static GameObject SavePanel(Transform _parent)
        {
            GameObject panel = Scenes.Make("SavePanel", _parent);
            panel.SetActive(false);
            Transform p = panel.transform;

            GameObject list = Scenes.Make("SaveSlots", p);
            list.AddComponent<RectTransform>();
            list.AddComponent<VerticalLayoutGroup>();
            var slots = list.AddComponent<PrepareSaveSlotButtons>();
            slots.Set("saveSlotButton", SlotRow<SaveSlotButton>("SaveSlot"));

            Button newSave = Wire.Button("NewSave", p);
            newSave.onClick.AddListener(newSave.gameObject.AddComponent<NewSaveSlotButton>().Set("prepSaveSlot", slots).OnClick);

            // The name dialogue: the labels for a new save and a rename, the input field, Accept.
            GameObject nameInput = Scenes.Make("SaveNameInput", p);
            Transform n = nameInput.transform;
            TextMeshProUGUI newLabel = Wire.Text("NewNameLabel", n, "Name the new save");
            TextMeshProUGUI renameLabel = Wire.Text("RenameLabel", n, "Rename the save");
            var field = Wire.Add<TMP_InputField>("SaveNameField", n);
            TextMeshProUGUI typed = Wire.Text("Text", field.transform);
            field.textComponent = typed;

            Button saveGame = Wire.Button("SaveGame", p);
            var saveButton = saveGame.gameObject.AddComponent<SaveButton>();
            saveButton.Set("nameInput", nameInput).Set("newNameLabel", newLabel).Set("renameLabel", renameLabel).Set("prepSlotButtons", slots);
            saveGame.onClick.AddListener(saveButton.OnClick);

            GameObject empty = Notice("EmptySaveName", p, "Enter a name for the save");
            var saved = Wire.Add<CanvasGroup>("SaveSuccessful", p);
            Wire.Text("Text", saved.transform, "Game saved");
            saved.gameObject.AddComponent<FadeCanvasGroup>().Set("canvasGroup", saved).Set("fadeDelay", 1f);
            saved.gameObject.SetActive(false);

            Button accept = Wire.Button("AcceptSaveName", n);
            var acceptName = accept.gameObject.AddComponent<AcceptSaveName>();
            acceptName.Set("saveButton", saveButton).Set("saveName", typed).Set("emptySaveDialogue", empty)
                .Set("saveSuccessfulDialogue", saved).Set("saveInput", nameInput);
            accept.onClick.AddListener(acceptName.OnClick);
            Wire.Button("CancelSaveName", n).onClick.AddListener(() => nameInput.SetActive(false));
            nameInput.SetActive(false);

            Delete(p, slots, null);
            Wire.Button("SaveBack", p).onClick.AddListener(() => panel.SetActive(false));
            return panel;
        }
        #endregion

        #region Load panel
        /// <summary>
        /// The main menu's Load button and load panel, beside Continue.
        /// </summary>
        public static void MainMenu(Transform _startMenu)
        {
            GameObject load = LoadPanel(_startMenu.parent);
            Wire.MenuButton("Load", _startMenu, "Load").onClick.AddListener(() => load.SetActive(true));
        }

        /// <summary>
        /// The load panel: the slot list (newest first, "no saves" when empty), Load (asks to
        /// confirm; Yes loads the slot through "Loading"), and Back.
        /// </summary>
        static GameObject LoadPanel(Transform _parent)
        {
            GameObject panel = Scenes.Make("LoadPanel", _parent);
            panel.SetActive(false);
            Transform p = panel.transform;

            GameObject list = Scenes.Make("LoadSlots", p);
            list.AddComponent<RectTransform>();
            list.AddComponent<VerticalLayoutGroup>();
            var slots = list.AddComponent<PrepareLoadSlotButtons>();
            slots.Set("slotButton", SlotRow<LoadSlotButton>("LoadSlot")).Set("noSavesText", Wire.Text("NoSaves", p, "No saves").gameObject);

            GameObject confirm = Scenes.Make("AreYouSureLoad", p);
            Button loadGame = Wire.Button("LoadGame", p);
            var loadButton = loadGame.gameObject.AddComponent<LoadButton>();
            loadButton.Set("prepLoadButtons", slots).Set("loadCanvas", panel).Set("areYouSureLoad", confirm);
            loadGame.onClick.AddListener(loadButton.OnClick);
            Wire.Button("ConfirmLoad", confirm.transform).onClick.AddListener(loadButton.LoadSlot);
            Wire.Button("CancelLoad", confirm.transform).onClick.AddListener(() => confirm.SetActive(false));
            confirm.SetActive(false);

            Delete(p, null, slots);
            Wire.Button("LoadBack", p).onClick.AddListener(() => panel.SetActive(false));
            return panel;
        }
        #endregion

        /// <summary>
        /// A slot list's Delete button (DeleteSlotButton: asks to confirm when a row is chosen) and
        /// its confirm dialogue: Yes deletes the chosen save and rebuilds the list, No closes it.
        /// </summary>
        static void Delete(Transform _panel, PrepareSaveSlotButtons _saveSlots, PrepareLoadSlotButtons _loadSlots)
        {
            GameObject confirm = Scenes.Make("AreYouSureDelete", _panel);
            Button delete = Wire.Button("DeleteSlot", _panel);
            var deleteButton = delete.gameObject.AddComponent<DeleteSlotButton>();
            deleteButton.Set("prepSaveSlots", _saveSlots).Set("prepLoadSlots", _loadSlots).Set("confirmDialogue", confirm);
            delete.onClick.AddListener(deleteButton.DisplayDeleteConfirm);
            Button yes = Wire.Button("ConfirmDelete", confirm.transform);
            yes.onClick.AddListener(deleteButton.HandleDelete);
            yes.onClick.AddListener(() => confirm.SetActive(false));
            Wire.Button("CancelDelete", confirm.transform).onClick.AddListener(() => confirm.SetActive(false));
            confirm.SetActive(false);
        }

        /// <summary>A slot row prefab (SaveSlotButton or LoadSlotButton): a button with the save's name, play time and date texts.</summary>
        static T SlotRow<T>(string _name) where T : Component
        {
            GameObject prefab = EngineLoop.NewPrefab(_name);
            prefab.AddComponent<RectTransform>();
            prefab.AddComponent<Button>();
            Transform p = prefab.transform;
            return prefab.AddComponent<T>().Set("saveNameText", Wire.Text("SaveName", p)).Set("gameTimeText", Wire.Text("GameTime", p))
                .Set("dateText", Wire.Text("Date", p)).Set("slotImage", Wire.Add<Image>("Slot", p));
        }

        /// <summary>A dialogue with a message and an OK button that closes it; starts hidden.</summary>
        static GameObject Notice(string _name, Transform _parent, string _message)
        {
            GameObject notice = Scenes.Make(_name, _parent);
            Wire.Text("Text", notice.transform, _message);
            Wire.Button(_name + "OK", notice.transform).onClick.AddListener(() => notice.SetActive(false));
            notice.SetActive(false);
            return notice;
        }
    }
}
