/*
 * Restores a saved level from key=value text, checks and carries out superpowers, and resolves
 * melee and projectile combat. Loading rebuilds units from their stored attributes and links each
 * summoner to its wolf only after every unit line has been spawned. Attacks and missile powers set
 * shared fields (MovingUnit, afterMovementAttack, MovingProjectile, AnimationInProgress), and
 * MeleeDamage and ProjectileReachedTarget read those same fields, so they must run only after the
 * matching attack or power has set them. DealDamage scales strength by difficulty, the attacker's
 * health and a random factor, then adds the leadership values that CalculateLeadership fills in.
 * SceneCommand and Scene are plain holders for images, positions, sizes and alpha fading.
 */
using System;
using System.Collections.Generic;
using Color = Microsoft.Xna.Framework.Color;
using Environment = System.Environment;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.Resources;

namespace SacculusStrategy
{
  /// <summary>
  /// A command string plus whichever parameters its constructor fills; fields a constructor does
  /// not set keep their defaults (null, zero points, 0).
  /// </summary>
  public class SceneCommand
  {
    public string Command;
    public string Subtitle;
    public Texture2D Image;
    public Point FloatTo, StartAt, Size;
    public int EndAfter;
    public float Alpha, AlphaPerTick;

    public SceneCommand(string command)
    {
      Command = command;
    }
    public SceneCommand(string command, string subtitle)
    {
      Command = command;
      Subtitle = subtitle;
    }

    public SceneCommand(string command, int endafter, Point zoomto, Point targetsize)
    {
      Command = command;
      FloatTo = zoomto;
      Size = targetsize;
      EndAfter = endafter;
    }

    /// <summary>
    /// Same as the five-argument form with alpha 0.
    /// </summary>
    public SceneCommand(string command, Texture2D image, Point startat, Point size)
      : this(command, image, startat, size, 0f)
    {
    }

    public SceneCommand(string command, Texture2D image, Point startat, Point size, float alpha)
    {
      Command = command;
      Image = image;
      StartAt = startat;
      Size = size;
      Alpha = alpha;
    }

    /// <summary>
    /// Alpha changes by 1/(0.06 × EndAfter) per tick, so EndAfter 500 gives 1/30 ≈ 0.033 per tick;
    /// EndAfter 0 gives a step of 0 instead of the infinity that 1f/0f would produce.
    /// </summary>
    public SceneCommand(string command, int endafter)
    {
      Command = command;
      EndAfter = endafter;
      if (endafter == 0)
        AlphaPerTick = 0f;
      else
        AlphaPerTick = 1f / (0.06f * EndAfter);
    }
  }
  /// <summary>
  /// Alpha starts at 1 but the constructor always overwrites it; the per-tick and zooming fields
  /// stay zero or false until set elsewhere.
  /// </summary>
  public class Scene
  {
    public Texture2D Image;
    public float StartX, StartY, Width, Height;
    public float XperTick, YperTick, WperTick, HperTick;
    public int Zooming_RemainsTicks;
    public bool Zooming;
    public float Alpha = 1;
    public float BlendValue;

    public Scene(Texture2D img, float x, float y, float w, float h, float alpha)
    {
      Image = img;
      StartX = x;
      StartY = y;
      Width = w;
      Height = h;
      Alpha = alpha;
    }
  }


#pragma warning disable 0168
  public partial class SacculusGame : Microsoft.Xna.Framework.Game
  {
    public static float movspeed = 3.5f;

    /// <summary>
    /// Reads the slot's saved text line by line and dispatches on the key before the first '='; any
    /// exception inside marks the slot "Corrupted save" and returns to the menu.
    /// </summary>
    public void LoadGame(int slot)
    {
      try
      {
        // Placeholder, empty or already corrupted slots are ignored without logging or changing
        // the screen.
        if (SaveLoadPositions[slot].LevelName == "" || SaveLoadPositions[slot].LevelName == "Empty slot" || SaveLoadPositions[slot].LevelName == "Corrupted save")
          return;
        Logg("Loading game " + slot + "...");
        SayBox = "";

        string StringData = SaveLoadPositions[slot].Data;

        // Splitting on both CRLF and LF accepts saves with either line ending; lines without '='
        // are skipped.
        string[] arr = StringData.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.None);

        Level lvl = null;
        List<Node> nodeViewsWithWolfOnThem = new List<Node>();
        List<Unit> ownersOfSummonedWolves = new List<Unit>();

        foreach (string l in arr)
          if (l.Contains("="))
          {
            // Limiting the split to two parts keeps any further '=' inside the value, which the
            // Unit entry relies on.
            string[] Attribute = l.Split(new char[] { '=' }, 2);

            if (Attribute[0] == "Difficulty")
              Difficulty = (DifficultyLevel)Enum.Parse(typeof(DifficultyLevel), Attribute[1]);
            if (Attribute[0] == "SayBox")
              SayBox = Attribute[1];
            if (Attribute[0] == "TutorialProgress")
              TutorialProgress = int.Parse(Attribute[1]);
            if (Attribute[0] == "FinalePatience")
              Finale_TurnWhenTestOfPatienceEnds = int.Parse(Attribute[1]);
            if (Attribute[0] == "YourKilled")
              YourKilled = int.Parse(Attribute[1]);
            if (Attribute[0] == "EnemiesKilled")
              EnemiesKilled = int.Parse(Attribute[1]);
            if (Attribute[0] == "TurnsElapsed")
              TurnsElapsed = int.Parse(Attribute[1]);
            // Only the first level with a matching ID is used; the unit list is cleared here, so
            // units from Unit lines that come before LevelID in the file do not survive.
            if (Attribute[0] == "LevelID")
              foreach (Level l2 in Campaign)
                if (Attribute[1] == l2.ID)
                {
                  lvl = l2;
                  presentLevel = lvl;
                  BeginScreen(Screen.Level);
                  foreach (Unit u in Units)
                    u.onNode.Occupied = false;
                  Units.Clear();
                  break;
                }
            if (Attribute[0] == "Deshroud")
            {
              // The value is "x,y", used as indexes into Map.
              string[] cors = Attribute[1].Split(',');
              Map[int.Parse(cors[0])][int.Parse(cors[1])].Shrouded = false;
            }
            if (Attribute[0] == "MapViewX")
              StartingAtFieldX = int.Parse(Attribute[1]);
            if (Attribute[0] == "MapViewY")
              StartingAtFieldY = int.Parse(Attribute[1]);
            if (Attribute[0] == "ObjectiveVisible")
              foreach (Objective o in Objectives)
                if (o.Codename == Attribute[1])
                  o.Visible = true;
            if (Attribute[0] == "ObjectiveCompleted")
              foreach (Objective o in Objectives)
                if (o.Codename == Attribute[1])
                  o.Completed = true;
            if ((Attribute[0] == "Unit"))
            {
              // A unit entry has the form {key=value,key=value,...}. A piece without '=' belongs to
              // the value before it, so a name may contain commas. Values cannot contain '=', and a
              // repeated key throws while adding to the dictionary.
              string data = Attribute[1].Substring(1, Attribute[1].Length - 2); // get rid of { }
              string[] param = data.Split(','); // now get all unit's atributes
              Dictionary<string, string> UnitAttribs = new Dictionary<string, string>();
              string lastKey = null;
              foreach (string p in param)
              {
                string[] onepar = p.Split(new char[] { '=' });
                if (onepar.Length == 1) { UnitAttribs[lastKey] += "," + p; continue; }
                UnitAttribs.Add(lastKey = onepar[0], onepar[1]);
              }
              // Type, Name, X, Y, Owner, AI and every other key read without ContainsKey are
              // required; a missing one throws KeyNotFoundException and the whole load fails into
              // the catch.
              TemplateUnit Type = UnitTypes[UnitAttribs["Type"]];
              Unit u = new Unit(UnitAttribs["Name"], Type, Map[int.Parse(UnitAttribs["X"])][int.Parse(UnitAttribs["Y"])], int.Parse(UnitAttribs["Owner"]));
              u.AI = new AI((AIType)Enum.Parse(typeof(AIType), UnitAttribs["AI"]));
              u.Energy = int.Parse(UnitAttribs["Energy"]);
              u.HP = int.Parse(UnitAttribs["HP"]);
              u.LeadershipValue = int.Parse(UnitAttribs["LeadershipValue"]);
              u.IsLeader = UnitAttribs["IsLeader"] == "1";
              u.P_Parasited = UnitAttribs["Parasited"] == "1";
              u.P_Immune = UnitAttribs["PImmune"] == "1";
              u.P_Visible = UnitAttribs["PVisible"] == "1";
              u.P_InfectionTurns = int.Parse(UnitAttribs["PInfectionTurns"]);
              u.P_Severity = int.Parse(UnitAttribs["PSeverity"]);
              u.P_ImmunityEndsIn = int.Parse(UnitAttribs["PImmunityEndsIn"]);

              // Only the wolf's position is stored, because the wolf may be spawned by a later
              // line; the link is resolved after the loop.
              if (UnitAttribs.ContainsKey("SummonedWolfX"))
              {
                nodeViewsWithWolfOnThem.Add(Map[int.Parse(UnitAttribs["SummonedWolfX"])][int.Parse(UnitAttribs["SummonedWolfY"])]);
                ownersOfSummonedWolves.Add(u);
              }
              // These two flags are stored as "True"/"False", while the parasite and leader flags
              // above use "1"/"0".
              u.Paralyzed = UnitAttribs["Paralysed"] == "True";
              u.ShouldEndParalysis = UnitAttribs["ShouldEndParalysis"] == "True";


              SpawnUnit(u);
            }
          }
        // The two lists are filled together, so index i pairs each summoner with its wolf's node;
        // OccupiedBy yields null if no unit stands there.
        for (int i = 0; i < ownersOfSummonedWolves.Count; i++)
          ownersOfSummonedWolves[i].SummonedWolf = OccupiedBy(nodeViewsWithWolfOnThem[i]);
        // With no matching LevelID line, presentLevel keeps its previous value, and if that is
        // null the access throws into the catch.
        if (presentLevel.ID == "COESTUS")
          CoestusLoaded(); // continue

        this.Screen = Screen.Level; // begin level
        SaveLoadDialogue = false;
        ObjectiveWindowDisplayed = false;
      }
      catch (Exception e)
      {
        // Renaming the slot makes every later LoadGame on it return at the first check; the
        // transition fields are set to return to the menu.
        Logg("ERROR [EE] Failed to load a saved file because of reason: " + e.Message);
        SaveLoadPositions[slot].LevelName = "Corrupted save";
        this.Screen = Screen.Menu;
        this.TransitionNextScreen = Screen.Menu;
        this.TransitionInProgress = true;
        this.TransitionPhase = 1f;
        this.TransitionReturning = true;
        BeginScreen(Screen.Menu);
      }
    }

    /// <summary>
    /// Energy is checked first, then each codename's own rule; WALK, REGENERATION and any codename
    /// without a case return false.
    /// </summary>
    public bool CanSuperpowerBeUsed(Unit attacker, Superpower power, Node target)
    {
      if (attacker.Energy < power.Cost)
        return false;
      switch (power.Codename)
      {
        case "FIREBALL":
          // "Enemy" here means any owner other than PLAYER.
          if (IsInVisualRange(Map, attacker.onNode, target, attacker.Type.RangedAttackRange))
            if (target.Occupied && OccupiedBy(target).Owner != Unit.PLAYER /* can only fire on enemies */)
              return true;
          break;
        case "DARKBALL":
          if (IsInVisualRange(Map, attacker.onNode, target, attacker.Type.RangedAttackRange))
            if (target.Occupied && OccupiedBy(target).Owner != Unit.PLAYER)
              return true;
          break;
        case "ENERGYSPHERE":
          if (IsInVisualRange(Map, attacker.onNode, target, attacker.Type.RangedAttackRange))
            if (target.Occupied && OccupiedBy(target).Owner != Unit.PLAYER)
              return true;
          break;
        case "HEALING":
          if (IsInVisualRange(Map, attacker.onNode, target, attacker.Type.RangedAttackRange))
            if (target.Occupied && OccupiedBy(target).Owner == Unit.PLAYER)
              return true;
          break;
        case "SEEINGORB":
          return (IsInVisualRange(Map, attacker.onNode, target, attacker.Type.RangedAttackRange));
        case "PORTAL":
          // The target must carry an object whose ID starts with "PORTAL" and also be in visual
          // range.
          foreach (Objekt o in Objects)
            if (o.onNode == target)
              if (o.ID.StartsWith("PORTAL"))
                return (IsInVisualRange(Map, attacker.onNode, target, attacker.Type.RangedAttackRange));
          break;
        case "SUMMON":
          // The distance helper returns 0 for the summoner's own node, but that node is occupied,
          // so only the up to eight neighbouring free nodes qualify.
          if (DistanceXplusYonefield(attacker.onNode, target) != -1 && attacker.SummonedWolf == null /* Only one wolf allowed per summoner */ )
            if (!target.Occupied) // if not occupied
              return true;
          break;
        case "PLAGUE":
          if (IsInVisualRange(Map, attacker.onNode, target, attacker.Type.RangedAttackRange))
            if (target.Occupied) // if occupied
              return true;
          break;
      }
      return false;
    }
    /// <summary>
    /// Linear scan returning the first unit on the node, or null when none stands there.
    /// </summary>
    private Unit OccupiedBy(Node target)
    {
      foreach (Unit u in Units)
        if (u.onNode == target)
          return u;
      return null;
    }

    /// <summary>
    /// Energy is paid before the switch for every codename, including ones with no case here;
    /// missile powers only launch a projectile, and their effect is applied later in
    /// ProjectileReachedTarget.
    /// </summary>
    private void ActivateSuperPower(Unit attacker, Superpower power, Node target)
    {
      Unit victim = null;
      attacker.Energy -= power.Cost;
      if (target != null)
        Logg(attacker.Name + " (" + attacker.onNode.X + ":" + attacker.onNode.Y + ") casts the power " + power.Codename + " upon (" + target.X + ":" + target.Y + ").");
      else
        Logg("WARNING [WW] " + attacker.Name + " (" + attacker.onNode.X + ":" + attacker.onNode.Y + ") casts the power " + power.Codename + " without a target.");
      switch (power.Codename)
      {
        case "SUMMON":
          if (attacker.SummonedWolf == null)
          {
            SpawnUnit("Wolf", attacker.Owner, new Point(target.X, target.Y), AIType.Normal, "Summoned Wolf");
            // The wolf is looked up by position right after spawning, so SummonedWolf refers to
            // whatever unit OccupiedBy finds on that node.
            attacker.SummonedWolf = OccupiedBy(Map[target.X][target.Y]);
          }
          break;
        case "PLAGUE":
          Play("menu option change");
          Play("BUBBLE");
          DestroyReachability();
          AnimationInProgress = true;
          AnimationType = AnimType.MissileShot;
          victim = null;
          foreach (Unit u in Units)
            if (u.onNode == target)
              victim = u;
          // Strength 0 still goes through DealDamage later, so a PARASITE hit can deal damage
          // equal to the leadership difference, e.g. 2 − 0 = 2.
          MovingProjectile = new Projectile(imageParasite, attacker.onNode, target, attacker, victim, 0, "PARASITE");
          break;
        case "FIREBALL":
          Play("SMALLFLA");
          DestroyReachability();
          AnimationInProgress = true;
          AnimationType = AnimType.MissileShot;
          victim = null;
          foreach (Unit u in Units)
            if (u.onNode == target)
              victim = u;
          MovingProjectile = new Projectile(imageFireball, attacker.onNode, target, attacker, victim, power.Puissance, "FIREBALL");
          break;
        case "DARKBALL":
          Play("menu option change");
          Play("BUBBLE");
          DestroyReachability();
          AnimationInProgress = true;
          AnimationType = AnimType.MissileShot;
          victim = null;
          foreach (Unit u in Units)
            if (u.onNode == target)
              victim = u;
          MovingProjectile = new Projectile(imageDarkBall, attacker.onNode, target, attacker, victim, power.Puissance, "DARKBALL");
          break;
        case "ENERGYSPHERE":
          Play("menu option change");
          Play("BUBBLE");
          DestroyReachability();
          AnimationInProgress = true;
          AnimationType = AnimType.MissileShot;
          victim = null;
          foreach (Unit u in Units)
            if (u.onNode == target)
              victim = u;
          MovingProjectile = new Projectile(imageBlueBall, attacker.onNode, target, attacker, victim, power.Puissance, "ENERGYSPHERE");
          break;
        case "HEALING":
          Play("menu option change");
          victim = null;
          foreach (Unit u in Units)
            if (u.onNode == target)
              victim = u;
          // Heals at most 4 and never past MaxLife: MaxLife 20 and HP 18 give dif 2, so heal 2.
          // victim comes only from scanning Units, and CanSuperpowerBeUsed's occupied-target check
          // is what keeps it non-null.
          int heal = 4, dif = victim.Type.MaxLife - victim.HP;
          if (dif < 4)
            heal = dif;
          victim.HP += heal;
          string healText = "";
          bool savedVictim = false;
          // Curing paralysis also refills energy to the type's full value.
          if (victim.Paralyzed)
          {
            victim.Energy = victim.Type.Energy;
            victim.Paralyzed = false;
            savedVictim = true;
          }
          if (victim.P_Parasited)
          {
            victim.P_Parasited = false;
            savedVictim = true;
          }
          if (heal > 0)
            healText = "Healing ( + " + heal + " )";
          else if (savedVictim)
            healText = "Healing done";

          // No text appears when nothing was healed or cured.
          if (healText != "")
          {
            Animation ad = new Animation(AnimType.Fadetext, null, new Rectangle(victim.onNode.X, victim.onNode.Y, 0, 0), DateTime.Now, DateTime.Now.AddSeconds(2), 2);
            ad.TextData = healText;
            ad.Color = Color.Lime;
            SimultaneousAnimations.Add(ad);
          }
          break;
        case "WALK":
          StartMovement(attacker, target);
          break;
        case "SEEINGORB":
          Play("COMPUT27");
          Play("BUBBLE");
          Objects.Add(new Objekt("Seeing Orb", "SEEINGORB", imageSeeingOrb, target));
          // The orb stays as an object on the target node, and vision is opened around it with the
          // value 70.
          FieldOfVision(target, 70, false, null);
          break;
        case "PORTAL":
          Play("HARP");
          Play("PLOP2");
          SimultaneousAnimations.Add(new Animation(AnimType.Fadeaway, imagePortalLight, new Rectangle(target.X - 1, target.Y - 1, 3, 3), DateTime.Now, DateTime.Now.AddSeconds(4), 4));
          Node end = null;
          // Takes the first object on the target node and follows its PortalWayTo to the object
          // with that ID; end is the exit node.
          foreach (Objekt o in Objects)
            if (o.onNode == target)
            {
              foreach (Objekt o2 in Objects)
                if (o.PortalWayTo == o2.ID)
                {
                  end = o2.onNode;
                  break;
                }
              break;
            }
          SimultaneousAnimations.Add(new Animation(AnimType.Fadeaway, imagePortalLight, new Rectangle(end.X - 1, end.Y - 1, 3, 3), DateTime.Now, DateTime.Now.AddSeconds(4), 4));
          CenterOn(Map[end.X][end.Y]);
          // Every unit within one field of the entrance, diagonals and the entrance itself
          // included, keeps its offset: a unit at entrance +(1,−1) lands at exit +(1,−1).
          foreach (Unit u in Units)
            if (DistanceXplusYonefield(u.onNode, target) != -1)
              DeplaceUnit(u, Map[end.X + (u.onNode.X - target.X)][end.Y + (u.onNode.Y - target.Y)]);
          break;
      }
      // Energy has changed, so the selected attacker's reachability is recomputed.
      if (attacker == selectedUnit)
        SetReachabilityForUnit(selectedUnit);
    }
    /// <summary>
    /// Only units of the given owner at full energy and not parasited regenerate, each by its
    /// REGENERATION Puissance, capped at MaxLife.
    /// </summary>
    private void RegenerationEffects(int owner)
    {
      foreach (Unit u in Units)
        if (u.Owner == owner)
          foreach (Superpower p in u.Type.Superpowers)
            if (p.Codename == "REGENERATION")
              if (u.Energy == u.Type.Energy && !u.P_Parasited)
              {
                int healed = p.Puissance;
                u.HP += p.Puissance;
                if (u.HP > u.Type.MaxLife)
                {
                  // healed is the amount actually gained: Puissance 3, HP 18, MaxLife 20 gives HP
                  // 21, so healed = 3 − 1 = 2 and HP becomes 20.
                  healed = p.Puissance - (u.HP - u.Type.MaxLife);
                  u.HP = u.Type.MaxLife;
                }
                Animation a = new Animation(AnimType.Fadetext, null, new Rectangle(u.onNode.X, u.onNode.Y, 0, 0), DateTime.Now, DateTime.Now.AddSeconds(2), 2);
                a.TextData = "+ " + healed;
                a.Color = Color.Lime;
                // A unit already at MaxLife gets 0, so nothing is logged or shown.
                if (healed != 0)
                {
                  Logg(u.Name + " (" + u.onNode.X + ":" + u.onNode.Y + ") regenerates " + healed + " life points.");
                  SimultaneousAnimations.Add(a);
                }
              }
    }
    private void CenterOn(Node where)
    {
      CenterOn(where, false);
    }
    private void CenterOn(Node where, bool precise_center)
    {
      // Without precise centering the view stays put when the node lies strictly inside it; nodes
      // on the view's edge still trigger centering.
      if (!precise_center)
        if (where.X > StartingAtFieldX && where.Y > StartingAtFieldY && where.X < StartingAtFieldX + SCREENWIDTH && where.Y < StartingAtFieldY + SCREENHEIGHT)
          return; // Can't center if you're already visible
      StartingAtFieldX = where.X - (SCREENWIDTH / 2);
      StartingAtFieldY = where.Y - (SCREENHEIGHT / 2);
      // The view origin is kept between −5 and MAPWIDTH − 10 horizontally and between −5 and
      // MAPHEIGHT − 5 vertically.
      if (StartingAtFieldX < -5)
        StartingAtFieldX = -5;
      if (StartingAtFieldY < -5)
        StartingAtFieldY = -5;
      if (StartingAtFieldX > MAPWIDTH - 10)
        StartingAtFieldX = MAPWIDTH - 10;
      if (StartingAtFieldY > MAPHEIGHT - 5)
        StartingAtFieldY = MAPHEIGHT - 5;
    }

    /// <summary>
    /// Returns −1 when either axis differs by more than 1; otherwise 0 for the same node, 1 for
    /// orthogonal and 2 for diagonal neighbours.
    /// </summary>
    private int DistanceXplusYonefield(Node onenode, Node target)
    {
      int x = Math.Abs(onenode.X - target.X),
          y = Math.Abs(onenode.Y - target.Y);
      if (x > 1 || y > 1)
        return -1;
      return (x + y);
    }

    public void MeleeDamage()
    {
      string swordSound = "SWORDHI";
      int range_from = 2, range_to = 9;
      // Random.Next excludes its upper bound, hence the +1: the sound is one of SWORDHI2 to
      // SWORDHI9.
      int swordSoundNumber = rgen.Next(range_from, range_to + 1);
      Play(swordSound + swordSoundNumber.ToString());
      
      // MovingUnit and afterMovementAttack come from BeginMeleeAttack.
      int AttackDamage = DealDamage(MovingUnit, afterMovementAttack, MovingUnit.Type.AttackStrength);
      afterMovementAttack.HP -= AttackDamage;

      bool damageReplaced = false;
      // check parasites etc.
      foreach (Superpower s in MovingUnit.Type.Superpowers)
      {
        // A "Paralyses" power paralyses the defender and replaces the plain damage text with the
        // paralysis text; the damage itself still applies.
        if (s.Name == "Paralyses")
        {
          afterMovementAttack.Paralyzed = true;

          Fadetext(afterMovementAttack.onNode, 2, "Paralyzed ( - " + AttackDamage.ToString() + " )", Color.Orange);

          damageReplaced = true;
        }
      }

      Logg("   " + MovingUnit.Name + " (" + MovingUnit.onNode.X + ":" + MovingUnit.onNode.Y +
                         ") deals " + AttackDamage + " damage to " + afterMovementAttack.Name + " (" +
                         afterMovementAttack.onNode.X + ":" + afterMovementAttack.onNode.Y + ") in melee.");
      if (!damageReplaced)
        Fadetext(afterMovementAttack.onNode, 2, "- " + AttackDamage, Color.Orange);

        // Reaching 0 or below HP raises UNITKILLED with victim first, then killer.
        if (afterMovementAttack.HP <= 0)
          TriggerEvents("UNITKILLED", afterMovementAttack, MovingUnit);
    }

    /// <summary>
    /// Pays the attack cost and stores attacker and defender for MeleeDamage; an enemy left under
    /// 10 energy is marked as done for this turn.
    /// </summary>
    private void BeginMeleeAttack(Unit attacker, Unit defender)
    {
      attacker.Energy -= attacker.Type.AttackCost;
      Logg(attacker.Name + " (" + attacker.onNode.X + ":" + attacker.onNode.Y + ") attacks " + defender.Name + " (" + defender.onNode.X + ":" + defender.onNode.Y + ") in melee.");
      if (attacker.Energy < 10 && attacker.Owner == Unit.ENEMY)
        attacker.AI.AlreadyMoved = true;
      AnimationInProgress = true;
      AnimationType = AnimType.Melee;
      MovingUnit = attacker;
      afterMovementAttack = defender;
      RestsXMovement = 0;
      RestsYMovement = 0;
    }
    private void Fadetext(Node node, int duration, string parstr, Color parcol) // used by melee as well as other stuff
    {
      Animation a = new Animation(AnimType.Fadetext, null, new Rectangle(node.X, node.Y, 0, 0), DateTime.Now, DateTime.Now.AddSeconds(duration), duration);
      a.TextData = parstr;
      a.Color = parcol;
      SimultaneousAnimations.Add(a);
    }

    public void BeginRangedAttack(Unit attacker, Unit defender)
    {
      Play("CROSSBOW");
      attacker.Energy -= attacker.Type.AttackCost;
      if (attacker.Energy < 10 && attacker.Owner == Unit.ENEMY)
        attacker.AI.AlreadyMoved = true;
      AnimationInProgress = true;
      AnimationType = AnimType.MissileShot;
      Logg(attacker.Name + " (" + attacker.onNode.X + ":" + attacker.onNode.Y + ") attacks " + defender.Name + " (" + defender.onNode.X + ":" + defender.onNode.Y + ") from a distance.");
      // Enemy units near the defender's node are switched to the Provoked AI, with 1 passed as the
      // range.
      SetAllNearEnemyUnitsTo(defender.onNode, 1, AIType.Provoked);
      MovingProjectile = new Projectile(imageArrow, attacker.onNode, defender.onNode, attacker, defender, attacker.Type.AttackStrength, "ARROW");
    }


    /// <summary>
    /// Applies the effect of MovingProjectile: parasite infection, dark-ball side effects, damage,
    /// floating text, death event and, for enemy senders, the next AI step.
    /// </summary>
    public void ProjectileReachedTarget()
    {
      if (MovingProjectile.CODENAME == "FIREBALL")
        Play("BLAZEBUR");
      AnimationInProgress = false;
      if (MovingProjectile.CODENAME == "PARASITE")
      {
        // Immune targets resist infection; an infected target gains 2 severity; otherwise
        // infection starts with 2 turns and severity 4 to 6.
        if (MovingProjectile.UnitTarget.P_Immune)
          Fadetext(MovingProjectile.UnitTarget.onNode, 3, "Immunity Response: Infection Failed", Color.White);
        else
          if (MovingProjectile.UnitTarget.P_Parasited)
          {
            MovingProjectile.UnitTarget.P_Severity += 2;
            Fadetext(MovingProjectile.UnitTarget.onNode, 3, "Superinfected", Color.Orange);
          }
          else
          {
            MovingProjectile.UnitTarget.P_Parasited = true;
            MovingProjectile.UnitTarget.P_Visible = true;
            MovingProjectile.UnitTarget.P_InfectionTurns = 2;
            MovingProjectile.UnitTarget.P_Severity = rgen.Next(4, 7);
            Fadetext(MovingProjectile.UnitTarget.onNode, 3, "Infected", Color.Orange);
          }
      }
      int rand = 0;
      if (MovingProjectile.CODENAME == "DARKBALL")
      {
        // rand is 0 to 5: 4 paralyses, 5 infects with severity 2 to 3 unless already parasited, so
        // each has a 1-in-6 chance.
        rand = rgen.Next(0, 6);
        if (rand == 4)
          MovingProjectile.UnitTarget.Paralyzed = true;
        if (rand == 5 && !MovingProjectile.UnitTarget.P_Parasited)
        {
          MovingProjectile.UnitTarget.P_Parasited = true;
          MovingProjectile.UnitTarget.P_Visible = true;
          MovingProjectile.UnitTarget.P_InfectionTurns = 2;
          MovingProjectile.UnitTarget.P_Severity = rgen.Next(2, 4);
        }
      }
      // Damage applies for every projectile, PARASITE included, but PARASITE hits show no damage
      // text.
      int AttackDamage = DealDamage(MovingProjectile.Sender, MovingProjectile.UnitTarget, MovingProjectile.Strength);
      MovingProjectile.UnitTarget.HP -= AttackDamage;
      Logg("   " + MovingProjectile.Sender.Name + " (" + MovingProjectile.Sender.onNode.X + ":" +
                         MovingProjectile.Sender.onNode.Y + ") deals " + AttackDamage + " damage to " + MovingProjectile.UnitTarget.Name + " (" +
                         MovingProjectile.UnitTarget.onNode.X + ":" + MovingProjectile.UnitTarget.onNode.Y +
                         ") from a distance using projectile " + MovingProjectile.CODENAME + ".");
      if (MovingProjectile.UnitTarget.Owner == Unit.ENEMY)
        SetAllNearEnemyUnitsTo(MovingProjectile.Target, 1, AIType.Provoked);
      if (MovingProjectile.CODENAME != "PARASITE")
      {
        if (MovingProjectile.CODENAME == "FIREBALL" && MovingProjectile.UnitTarget.Type.Name == "Fire Elemental")
          Fadetext(MovingProjectile.UnitTarget.onNode, 2, "Immunity Response ( - " + AttackDamage + " )", Color.White);
        else if (MovingProjectile.CODENAME == "DARKBALL")
          if (rand == 4)
            Fadetext(MovingProjectile.UnitTarget.onNode, 2, "Paralyzed ( - " + AttackDamage + " )", Color.Orange);
          else if (rand == 5)
            Fadetext(MovingProjectile.UnitTarget.onNode, 2, "Infected ( - " + AttackDamage + " )", Color.Orange);
          else
            Fadetext(MovingProjectile.UnitTarget.onNode, 2, "- " + AttackDamage, Color.Orange);
        else
          Fadetext(MovingProjectile.UnitTarget.onNode, 2, "- " + AttackDamage, Color.Orange);
      }
      if (MovingProjectile.UnitTarget.HP <= 0)
        TriggerEvents("UNITKILLED", MovingProjectile.UnitTarget, MovingProjectile.Sender);
      if (MovingProjectile.Sender == selectedUnit)
        SetReachabilityForUnit(selectedUnit);
      // When an enemy's projectile lands, control goes back to the AI.
      if (MovingProjectile.Sender.Owner == Unit.ENEMY)
        TriggerAI();
    }

    /// <summary>
    /// Multiplies strength by a difficulty factor, a fire resistance, a health factor and a random
    /// 0.5–1.5, then adds the attacker's and subtracts the target's leadership, clamping at 0.
    /// </summary>
    private int DealDamage(Unit unit, Unit target, int strength)
    {
      float attackStrength = strength;
      // Difficulty levels other than these three leave strength unchanged.
      if (Difficulty == DifficultyLevel.Easy)
      {
        if (unit.Owner == Unit.PLAYER)
          attackStrength *= 1.3f;
        else
          attackStrength *= 0.7f;
      }
      else if (Difficulty == DifficultyLevel.Difficult)
      {
        if (unit.Owner == Unit.PLAYER)
          attackStrength *= 0.7f;
        else
          attackStrength *= 1.3f;
      }
      else if (Difficulty == DifficultyLevel.TrueMaster)
      {
        if (unit.Owner == Unit.PLAYER)
          attackStrength *= 0.6f;
        else
          attackStrength *= 1.4f;
      }
      if (target.Type.Name == "Fire Elemental")
        if (unit.Type.Name == "Red Battlemage" || unit.Type.Name == "Fire Elemental")
          attackStrength *= 0.3f;
      // Health factor is 1 + log10(HP/MaxLife), with the ratio floored at 0.1: full health gives
      // 1, half health about 0.70, and 10% or less gives 0, so only leadership can then add
      // damage.
      float healthRatio = (float)unit.HP / unit.Type.MaxLife;
      if (healthRatio < 0.1f)
        healthRatio = 0.1f;
      attackStrength *= 1f + (float)Math.Log10(healthRatio);
      attackStrength *= (float)(rgen.NextDouble() + 0.5);
      if (attackStrength < 0)
        return 0;
      // Example: strength 10, full health, random factor 1.0 gives 10; attacker leadership 1 and
      // target 0 give 11.
      attackStrength += unit.LeadershipValue;
      attackStrength -= target.LeadershipValue;
      if(attackStrength < 0)
        return 0;
      return (int)Math.Round(attackStrength);
    } // something to do with 'leadership' is automatically applied here to bonus or decrement damage
    /// <summary>
    /// Resets every unit to 0, then each leader adds 1 to every other unit of the same owner within
    /// one field, diagonals included; bonuses from several leaders stack and a leader never counts
    /// itself.
    /// </summary>
    public void CalculateLeadership()
    {
      foreach (Unit u in Units)
        u.LeadershipValue = 0;
      foreach (Unit u in Units)
        if (u.IsLeader)
          foreach (Unit l in Units)
            if (u != l)
              if (l.Owner == u.Owner)
                if (DistanceXplusYonefield(u.onNode, l.onNode) != -1)
                  l.LeadershipValue++;
    }
  }
}
#pragma warning restore 0168
