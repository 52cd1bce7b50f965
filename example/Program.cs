// The start: does the engine player's part (resources, scenes, frames, clicks, contacts) and prints
// what the menu and a King of the Hill match show.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

public static class Program
{
    public static void Main()
    {
        // The menu's release info comes from the release-info stand-in on this machine.
        if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("UNITY_WWW_HOST")))
            Environment.SetEnvironmentVariable("UNITY_WWW_HOST", "http://127.0.0.1:8765");
        EngineHost.AddResources(GameResources.Build);
        Scenes.Register();
        SceneManager.LoadScene("LoadingScene");
        EngineHost.Run(3f);

        MainMenu menu = Object.FindObjectOfType<MainMenu>();
        Console.WriteLine("Scene: " + SceneManager.GetActiveScene().name);
        Console.WriteLine("Version: " + menu.versionText.text);
        Console.WriteLine("Release: " + menu.releaseText.text);
        EngineHost.Run(8f);
        foreach (Unit unit in Object.FindObjectsOfType<Unit>())
        {
            AI ai = unit.GetComponent<AI>();
            Console.WriteLine("Unit " + unit.name + " (" + unit.unitType + ") at " + unit.transform.position + " -> " + (ai != null && ai.target != null ? ai.target.name : "no target"));
        }
        Console.WriteLine("Counts: blue " + GameObject.Find("BlueAmount").GetComponent<UnityEngine.UI.Text>().text + ", red " + GameObject.Find("RedAmount").GetComponent<UnityEngine.UI.Text>().text);

        // Play, open the equipment, pick the sword and the helmet, then King of the Hill.
        foreach (string button in new[] { "PlayButton", "EquipmentButton", "WeaponButton", "HelmetToggle" })
        {
            EngineHost.Click(GameObject.Find(button));
            EngineHost.Step();
        }
        EngineHost.Click(GameObject.Find("KingOfTheHillPlayButton"));
        EngineHost.Run(1f);
        Console.WriteLine("Scene: " + SceneManager.GetActiveScene().name + ", " + KingOfTheHillData.playerPerTeam + " per team, capture time " + KingOfTheHillData.captureTime + " min");
        CharacterMovementController player = Object.FindObjectOfType<CharacterMovementController>();
        Console.WriteLine("Player: weapon " + (player.currentWeapon != null ? player.currentWeapon.name : "fists") + ", armour "
            + string.Join(", ", Array.ConvertAll(player.GetComponentsInChildren<Armor>(), a => a.name)));

        KingOfTheHillGamePanel game = Object.FindObjectOfType<KingOfTheHillGamePanel>();
        EndGamePanel end = Object.FindObjectOfType<EndGamePanel>();
        int deaths = 0;
        KillNotifier.onEnemyKilled += (sender, e) => deaths++;
        // The engine's physics would report a swinging weapon's contact with the unit it reaches; the
        // stand-in has none, so each swing's held weapon touches its target once.
        HashSet<AI> swinging = new HashSet<AI>();
        for (int second = 0; !end.isGameFinished && second < 1200; second += 10)
        {
            for (int frame = 0; frame < 200; frame++)
            {
                EngineHost.Step(0.05f);
                foreach (AI ai in Object.FindObjectsOfType<AI>())
                {
                    Weapon weapon = ai.GetComponentInChildren<Weapon>();
                    if (!ai.AttackAllowed)
                        swinging.Remove(ai);
                    else if (swinging.Add(ai) && weapon != null)
                        EngineHost.Collide(weapon.gameObject, ai.target.gameObject, ai.target.transform.position);
                }
            }
            Console.WriteLine("Time left: blue " + Mathf.Round(game.blueTime) + "s, red " + Mathf.Round(game.redTime) + "s"
                + ", hill " + game.OwnerFlag.GetComponent<SkinnedMeshRenderer>().sharedMaterial.name
                + ", units blue " + GameObject.Find("BlueAmount").GetComponent<UnityEngine.UI.Text>().text
                + " red " + GameObject.Find("RedAmount").GetComponent<UnityEngine.UI.Text>().text
                + ", units killed " + deaths + ", player " + (Object.FindObjectOfType<CharacterMovementController>() != null ? "alive" : "respawning"));
        }
        Console.WriteLine("Winner: " + (end.isGameFinished ? end.resultText.text : "none"));
    }
}
