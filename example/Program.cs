/*
 * Drives the sample scene from the console. Main picks a save path, builds the SampleScene and
 * runs one frame, then reads space-separated commands until input ends or "quit" is typed. Each
 * command goes to Run, which acts on the player's services, an input action or the scene's save
 * manager. Run then advances the engine: by default one frame, none for "screen", and N frames for
 * "frames N". Parse and lookup errors are caught per line and printed, so a bad command does not
 * stop the loop. PrintScreen reports visible UI text, partly filled images and the tutorial notes
 * shown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ElleLia.Core.Architecture.Data;
using ElleLia.VF.Items.Data;
using ElleLia.VF.Items.Inventory.Equipment.Logic;
using ElleLia.VF.Items.Inventory.Logic;
using ElleLia.VF.Movement.Logic;
using ElleLia.VF.Save.Logic;
using ElleLia.VF.Tutorial.Notes.Logic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// Does Unity's part: builds the sample scene, runs frames and reads commands from standard input.
    /// </summary>
    public static class Program
    {
        public static int Main()
        {
            // The CONSTRUCTION_SAVE environment variable wins. When it is unset, the save goes to
            // construction.save in the temp folder, so save and load in later runs use the same
            // file.
            string savePath = Environment.GetEnvironmentVariable("CONSTRUCTION_SAVE") ?? Path.Combine(Path.GetTempPath(), "construction.save");
            SampleScene scene = SampleScene.Start(savePath);
            // One frame runs before any input is read, so the scene has started before the first
            // command acts on it.
            EngineLoop.RunFrame();

            string line;
            // ReadLine returns null at the end of input, which ends the loop the same way "quit"
            // does.
            while ((line = Console.ReadLine()) != null)
            {
                // RemoveEmptyEntries drops repeated spaces, so "walk  1  2" still gives three
                // words. A blank line gives none and is skipped.
                string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0)
                {
                    continue;
                }
                if (words[0] == "quit")
                {
                    break;
                }

                // Only the four listed exception types are reported, and the loop goes on.
                // FormatException comes from a bad number or an unknown command.
                // IndexOutOfRangeException comes from a missing argument.
                // InvalidOperationException comes from First finding no match.
                // KeyNotFoundException comes from an unknown object name. Any other exception ends
                // the program.
                try
                {
                    Run(scene, words);
                }
                catch (Exception exception) when (exception is FormatException || exception is IndexOutOfRangeException || exception is InvalidOperationException
                    || exception is KeyNotFoundException)
                {
                    Console.WriteLine($"Cannot run \"{line}\": {exception.Message}");
                }
            }
            return 0;
        }

        /// <summary>
        /// Runs one command and, unless it says otherwise, one frame after it.
        /// </summary>
        public static void Run(SampleScene p_scene, string[] p_words)
        {
            // One frame follows each command by default. "frames" replaces the count and "screen"
            // sets it to zero, so printing the screen does not advance the game.
            int frames = 1;
            switch (p_words[0])
            {
                case "frames":
                    frames = int.Parse(p_words[1]);
                    break;
                case "look":
                    // With exactly two words, the second names an entry in Objects, as in "look
                    // Log". Otherwise three numbers give a world point, and "look 1 2" fails with
                    // IndexOutOfRangeException.
                    Vector3 point = p_words.Length == 2 ? p_scene.Objects[p_words[1]].transform.position : Vector(p_words, 1);
                    p_scene.Get<IMovementPlayerManager>().Look(point);
                    break;
                case "walk":
                    // Only x and z are read; y is always 0.
                    p_scene.Get<IMovementPlayerManager>().Walk(new Vector3(Number(p_words[1]), 0, Number(p_words[2])));
                    break;
                case "press":
                    p_scene.Action(p_words[1]).HostPress();
                    break;
                case "release":
                    p_scene.Action(p_words[1]).HostRelease();
                    break;
                case "hold":
                    p_scene.Action(p_words[1]).HostPress();
                    // The hold lasts a number of seconds, counted in fixed time steps; the limit
                    // is re-parsed on each step. With a fixedDeltaTime of 0.02, "hold HoldInteract
                    // 1" runs about 50 frames; float rounding can add one. The release follows,
                    // and then the usual frame after the switch.
                    for (float time = 0; time < Number(p_words[2]); time += Time.fixedDeltaTime)
                    {
                        EngineLoop.RunFrame();
                    }
                    p_scene.Action(p_words[1]).HostRelease();
                    break;
                case "value":
                    // More than three words give a two-component value, as in "value MousePosition
                    // 10 20". Otherwise the third word is a single float.
                    p_scene.Action(p_words[1]).HostSetValue(p_words.Length > 3 ? new Vector2(Number(p_words[2]), Number(p_words[3])) : Number(p_words[2]));
                    break;
                case "equip":
                    IInventoryObjectManager inventory = p_scene.Get<IInventoryObjectManager>();
                    // Searches every stack in every inventory group for the first whose item name
                    // matches, ignoring case. No match throws InvalidOperationException, which
                    // Main reports.
                    ItemStack stack = inventory.ItemStacksLookup.Values.SelectMany(x => x.Values)
                        .First(x => string.Equals(x.Item.Name, p_words[1], StringComparison.OrdinalIgnoreCase));
                    p_scene.Get<IEquipmentPlayerManager>().Equip(stack);
                    break;
                case "unequip":
                    p_scene.Get<IEquipmentPlayerManager>().Unequip();
                    break;
                case "screen":
                    PrintScreen();
                    frames = 0;
                    break;
                case "save":
                    // The save manager is taken from the scene container, not from the player
                    // container that Get reads.
                    p_scene.Scene.GetElement<ISaveSceneManager>(true).Save();
                    break;
                case "load":
                    p_scene.Scene.GetElement<ISaveSceneManager>(true).Load();
                    break;
                default:
                    throw new FormatException("unknown command");
            }

            // The frames run after the command, so its effects are in place before the next line
            // is read.
            for (int i = 0; i < frames; i++)
            {
                EngineLoop.RunFrame();
            }
        }

        /// <summary>
        /// Every UI text that a player would see: active, not empty and not faded out; partly filled images (progress) and
        /// the tutorial notes shown.
        /// </summary>
        public static void PrintScreen()
        {
            foreach (TextMeshProUGUI text in UnityEngine.Object.FindObjectsOfType<TextMeshProUGUI>())
            {
                // A text counts when it is not empty, its own alpha is above zero, and every
                // CanvasGroup up its parent chain is above zero. A panel faded to 0 therefore
                // hides all of its texts.
                if (!string.IsNullOrEmpty(text.text) && text.alpha > 0 && text.GetComponentsInParent<CanvasGroup>().All(x => x.alpha > 0))
                {
                    Console.WriteLine($"[Screen] {text.name}: {text.text}");
                }
            }
            foreach (Image image in UnityEngine.Object.FindObjectsOfType<Image>())
            {
                // Only fills strictly between 0 and 1 are printed, as progress. P0 shows them as
                // whole percentages, so 0.5 prints as 50 percent.
                if (image.fillAmount > 0 && image.fillAmount < 1 && image.GetComponentsInParent<CanvasGroup>().All(x => x.alpha > 0))
                {
                    Console.WriteLine($"[Screen] {image.name}: {image.fillAmount:P0}");
                }
            }
            // Notes come from the active scene container, not from the SampleScene that Run
            // receives.
            foreach (TutorialNoteSO note in SceneContainer.Active.GetElement<TutorialNotesSceneManager>(true).Notes)
            {
                Console.WriteLine($"[Screen] Note: {note.GetDisplayText()}");
            }
        }

        /// <summary>
        /// Parses with the invariant culture, so "0.5" reads the same whatever the system locale
        /// is.
        /// </summary>
        private static float Number(string p_word) => float.Parse(p_word, System.Globalization.CultureInfo.InvariantCulture);

        private static Vector3 Vector(string[] p_words, int p_start)
        {
            return new Vector3(Number(p_words[p_start]), Number(p_words[p_start + 1]), Number(p_words[p_start + 2]));
        }
    }
}
