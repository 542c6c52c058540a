using Flutter.Enums;
using Flutter.Interaction;
using Flutter.Objects;
using Flutter.Objects.Custom;
using UnityEngine;

namespace Flutter.Play
{
    /// <summary>
    /// The camp around the origin: the packed tent, chair and table that the player unpacks, the lantern's hanger, the
    /// fireplace the quests light, and the fire pit that can be built from rocks and branches.
    /// </summary>
    public static partial class World
    {
        // The camping gear's states: packed, unpacking (clicked), open (at once when loaded).
        private static void GearAnimations(Animator animator, string gear)
        {
            string packed = gear + " Packed", opening = gear + " Opening", open = gear + " Open";
            animator.SetStateTable(packed,
                (packed, "OpenAnimate", opening),
                (opening, null, open),
                ("*", "Open", open),
                ("*", "Close", packed));
            animator.SetStateLength(opening, 1.5f);
        }

        // The tent also opens and closes its door, and is blown down and put up again on day 4.
        private static void TentAnimations(Animator animator)
        {
            animator.SetStateTable("Tent Packed",
                ("Tent Packed", "OpenAnimate", "Tent Unpacking"),
                ("Tent Unpacking", null, "Tent Door Closed"),
                ("*", "Open", "Tent Door Closed"),
                ("*", "Close", "Tent Packed"),
                ("*", "WreckTent", "Tent Wrecked"),
                ("Tent Wrecked", "FixTent", "Tent Setting Up"),
                ("Tent Setting Up", null, "Tent Door Closed"),
                ("Tent Door Closed", "OpenDoor", "Tent Door Open"),
                ("Tent Door Open", "CloseDoor", "Tent Door Closed"));
            animator.SetStateLength("Tent Unpacking", 2f);
            animator.SetStateLength("Tent Setting Up", 2f);
        }

        private static void BuildCampsite(GameObject quests, MainInstaller installer)
        {
            var camp = quests.Child("QuestCampsiteObjects");

            var tent = Place(camp, "CampTentAnimation", -2.5f, 0f, 4f, 140f);
            tent.With<SphereCollider>(s =>
            {
                s.radius = 0.8f;
                s.center = new Vector3(0f, 0.5f, 0f);
            });
            tent.With<Animator>(TentAnimations);
            var rig = tent.Child("Tent_RIG");
            Look(rig.Child("Tent_GEO").Child("Tent"), "Tent").sharedMaterial.SetColor("_EmissionColor", Color.black);
            rig.Child("TentBag");
            installer.TentInstance = tent.With<TentObject>(t => t.OpenAudioEvent = "event:/SFX/World Sounds/TentSetup");

            // The chair faces the fire; sitting in it moves the player there.
            var chair = Place(camp, "CampChairAnimation", -1.8f, 0.6f, -0.3f, 54f);
            Body(chair, 3f);
            chair.With<BoxCollider>(b => b.size = new Vector3(0.6f, 0.9f, 0.6f));
            chair.With<Animator>(a => GearAnimations(a, "Chair"));
            chair.With<MoveTarget>(m => m.MoveRotation = 54f);
            chair.With<DragableObject>();
            chair.With<Chair>();
            Place(camp, "ChairNormalPosition", -1.8f, 0.6f, -0.3f, 54f);
            Place(camp, "ChairTippedPosition", -2.6f, 0.25f, -0.9f).transform.localRotation = Quaternion.Euler(85f, 54f, 0f);

            var table = Place(camp, "CampTableAnimation", 1.6f, 0f, 0.8f, 20f);
            Body(table, 5f);
            Box(table, 1.2f, 0.75f, 0.7f);
            // A hard pull frees the tipped table from its hinge (here a hinge holds its body still), to be dragged back.
            table.With<HingeJoint>(j => j.breakForce = 300f);
            table.With<DragableObject>(d => d.IsHeavy = true);
            table.With<Animator>(a => GearAnimations(a, "Table"));
            table.With<Table>();
            Place(camp, "TableNormalPosition", 1.6f, 0f, 0.8f, 20f);
            Place(camp, "TableTippedPosition", 2.4f, 0.35f, 1.4f).transform.localRotation = Quaternion.Euler(0f, 20f, 80f);

            // The pole by the tent that the lantern hangs from.
            var hanger = Place(camp, "Hanger", -0.8f, 0f, 3.2f);
            Box(hanger, 0.1f, 1.8f, 0.1f);
            hanger.With<DropTarget>(d =>
            {
                d.AcceptedObjectNames.Add("Lantern");
                d.AttachPointDelta = new Vector3(0f, 1.6f, 0.12f);
                d.AttachRotationVector = new Vector3(0f, 90f, 0f);
                d.AttachObjectOnDrop = true;
            });
            hanger.Child("DropGodrayPosition", 0f, 1.6f, 0.12f);
            var clothes = hanger.Child("HangingClothes", -0.8f, 1.2f, 0f);
            Box(clothes, 1.2f, 0.6f, 0.1f, true);
            Subject(clothes, CameraSubject.Clothes);

            var lanternStart = Place(camp, "LanternStartPosition", 0.9f, 0f, 3.6f);
            installer.LanternDragableInstance = BuildLantern(lanternStart);

            // The knife on the table cuts the oranges from the tree by the cave.
            var knife = Place(camp, "Knife", 1.4f, 0.78f, 0.6f, 30f);
            Body(knife, 0.2f);
            knife.With<BoxCollider>(b => b.size = new Vector3(0.03f, 0.02f, 0.25f));
            knife.With<DragableObject>(d =>
            {
                d.IsAttached = true;
                d.RequiredDetachForce = 0f;
                d.RotateOnPickup = true;
            });
            knife.With<ReturnableObject>(r => r.ReturnIfNotPlaced = true);
            knife.With<SoundCollisionObject>(s => s.ObjectMaterial = ObjectMaterial.Metal);
        }

        // The lantern: hung on the hanger from day 2; picked up by its base, it goes out, hung up, it is lit again. Its lamp
        // (the child "Lantern" above the base, a trigger that the pointer's ray finds) is clicked to light it or put it out.
        private static LanternDragable BuildLantern(GameObject startPosition)
        {
            var go = startPosition.Child("Lantern");
            Body(go, 0.5f);
            Box(go, 0.2f, 0.15f, 0.2f);
            var lamp = go.Child("Lantern", 0f, 0.225f, 0f);
            lamp.With<BoxCollider>(b =>
            {
                b.size = new Vector3(0.16f, 0.15f, 0.16f);
                b.isTrigger = true;
            });
            Look(lamp, "Lantern").sharedMaterial.SetColor("_EmissionColor", new Color(0.2f, 0.2f, 0.2f));
            lamp.Child<Light>("Point light", l =>
            {
                l.color = new Color(1f, 0.8f, 0.5f);
                l.intensity = 0.75f;
                l.enabled = false;
            });
            lamp.Child<ParticleSystem>("Lantern_glow");
            var sound = go.Child("LanternCollision", 0f, 0.15f, 0f);
            sound.With<BoxCollider>(b =>
            {
                b.size = new Vector3(0.22f, 0.32f, 0.22f);
                b.isTrigger = true;
            });
            sound.With<LanternSoundCollisionObject>(s => s.ObjectMaterial = ObjectMaterial.Metal);
            lamp.With<Lantern>();
            return go.With<LanternDragable>(d => d.RotateOnPickup = true);
        }

        // The fire in the middle of the camp that the quests light each evening (clickable only when they allow it).
        private static Fireplace BuildFireplace()
        {
            var go = Kit.Obj("Fireplace", null, 0f, 0f, 1f);
            go.With<SphereCollider>(s =>
            {
                s.radius = 0.7f;
                s.center = new Vector3(0f, 0.3f, 0f);
            });
            var fire = go.Child<ParticleSystem>("fire", null, 0f, 0.2f, 0f).gameObject;
            Box(fire, 0.8f, 0.8f, 0.8f, true);
            Subject(fire, CameraSubject.Campfire);
            go.Child<Light>("Fire light", l =>
            {
                l.color = new Color(1f, 0.6f, 0.3f);
                l.intensity = 2f;
            }, 0f, 0.6f, 0f);
            return go.With<Fireplace>();
        }

        // A fire pit at the camp's edge, built from three large and three small rocks, then four branches, and lit by a
        // click. The pit's attach points lie in its own xy plane (z up), so it is turned onto the ground.
        private static void BuildFirePit()
        {
            var pit = Kit.Obj("FirePit", null, -4.5f, 0f, -2.5f);
            pit.transform.localRotation = Quaternion.Euler(-90f, 0f, 0f);
            pit.With<BoxCollider>(b =>
            {
                b.size = new Vector3(3f, 3f, 0.6f);
                b.center = new Vector3(0f, 0f, 0.3f);
            });
            pit.Child<ParticleSystem>("fire", null, 0f, 0f, 0.2f);
            pit.Child<Light>("Fire light", l =>
            {
                l.color = new Color(1f, 0.6f, 0.3f);
                l.intensity = 2f;
                l.enabled = false;
            }, 0f, 0f, 0.6f);
            pit.With<FirePlaceBuilder>(b =>
            {
                b.AcceptedObjectNames.AddRange(new[] { "FireRockLarge", "FireRockSmall", "FireBranch" });
                b.AttachRotationVector = new Vector3(-90f, 0f, 0f);
                b.AttachObjectOnDrop = true;
            });
            pit.With<FirePlaceLighter>();

            for (int i = 0; i < 3; i++)
            {
                FirePiece(Numbered("FireRockLarge", i), ObjectMaterial.Rock, -6.5f + i * 0.6f, -4.5f, 0.35f);
                FirePiece(Numbered("FireRockSmall", i), ObjectMaterial.Rock, -7f + i * 0.3f, -1.5f + i * 0.5f, 0.2f);
            }
            for (int i = 0; i < 4; i++)
                FirePiece(Numbered("FireBranch", i), ObjectMaterial.Wood, -3f + i * 0.3f, -4.5f - i * 0.2f, 0.8f);
        }

        /// <summary>Unity's names for copies: "Name", "Name (1)", "Name (2)"…</summary>
        private static string Numbered(string name, int index) => index == 0 ? name : name + " (" + index + ")";

        // A rock or branch lying on the ground until picked up; dropped anywhere but the pit, it goes back.
        private static void FirePiece(string name, ObjectMaterial material, float x, float z, float size)
        {
            var go = Kit.Obj(name, null, x, 0f, z);
            Body(go, material == ObjectMaterial.Rock ? 2f : 0.5f);
            if (material == ObjectMaterial.Wood)
            {
                // A branch lies along the ground (a capsule runs along the object's y axis).
                go.transform.localPosition += Vector3.up * 0.04f;
                go.transform.localRotation = Quaternion.Euler(0f, x * 40f, 90f);
                go.With<CapsuleCollider>(c =>
                {
                    c.radius = 0.04f;
                    c.height = size;
                });
            }
            else
                Box(go, size, size * 0.7f, size);
            go.With<DragableObject>(d =>
            {
                d.IsAttached = true;
                d.RequiredDetachForce = 0f;
            });
            go.With<ReturnableObject>(r => r.ReturnIfNotPlaced = true);
            go.With<SoundCollisionObject>(s => s.ObjectMaterial = material);
        }
    }
}
