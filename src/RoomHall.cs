/*
 * Runs the hall room: it places Servo according to the previous room, plays the opening and ending
 * cutscenes, answers clicks on books and props, and hosts a conversation puzzle with Otto. Once
 * the skull is seated, Otto asks one of six questions each time AskTimer expires. The player
 * answers through C.SkullVoice by using VentriBook on the book whose title fits the question.
 * Update polls AskTimer and OttoTimer, UpdateBlocking polls ReplyTimer, and the fields
 * OttoQuestion, AwaitingReply and ConsecutiveReplies carry the puzzle state between these and the
 * book handlers. When ConsecutiveReplies reaches three, SoulMates clears Globals.OttoGrumpy, and
 * after that talking to Otto opens the dungeon wall.
 */
using System.Collections;
using System.Collections.Generic;
using PowerTools;
using PowerTools.Quest;
using UnityEngine;

public class RoomHall : RoomScript<RoomHall>
{


  // Returns to the Kitchen
  IEnumerator OnInteractHotspotKitchen(IHotspot hotspot)
  {
    // Walks to the hotspot's walk-to point and turns toward it before acting, a pattern most
    // handlers below repeat.
    yield return C.WalkToClicked();
    yield return C.FaceClicked();
    SystemAudio.Play("door");
    yield return E.ChangeRoom(R.Kitchen);
    yield return E.Break;
  }

  // Placing servo on the right spot
  void OnEnterRoom()
  {
    // The previous room picks Servo's spawn point and facing, and any room not listed here falls
    // to the FromRoom point.
    if (R.Previous == R.Kitchen) C.Servo.SetPosition(Point("FromKitchen"), eFace.Right);
    else if (R.Previous == R.Dungeon) C.Servo.SetPosition(Point("FromDungeon"), eFace.Down);
    else if (R.Previous == R.Credits)
    {
      // After the credits, Servo is parked at the dungeon entrance and hidden, because this visit
      // only plays Otto's closing speech.
      C.Servo.SetPosition(Hotspot("Dungeon").WalkToPoint, eFace.None);
      C.Servo.Visible = false;
      // Keep Otto's background chatter from starting during the ending
      HoldOttosChatter = true;
    }
    else C.Servo.SetPosition(Point("FromRoom"), eFace.Left);
  }

  // Goes back into the bedroom
  IEnumerator OnInteractHotspotBedroom(IHotspot hotspot)
  {
    yield return C.WalkToClicked();
    yield return C.FaceClicked();
    SystemAudio.Play("door");
    // The bedroom hotspot leads to R.Cave, the same room the intro sends Servo to.
    yield return E.ChangeRoom(R.Cave);
    yield return E.Break;
  }

  // Otto announcing the questions
  int OttoQuestion;
  /// <summary>
  /// Count of fitting answers since the last reset. NewQuestion keeps it, OttoDidntAskYou and
  /// ThisMakesNoSense set it back to 0, and reaching exactly 3 runs SoulMates.
  /// </summary>
  int ConsecutiveReplies;
  /// <summary>
  /// True from the moment OttoAsking starts a question until an answer, rebuke or timeout handles
  /// it. The look and use handlers on the books branch on it.
  /// </summary>
  bool AwaitingReply;
  /// <summary>
  /// While true, Update keeps pushing OttoTimer back by one second, so no monologue line starts.
  /// </summary>
  bool HoldOttosChatter;
  /// <summary>
  /// Set when AskTimer fires while Otto is still talking, so the question is still asked on a later
  /// frame once he stops.
  /// </summary>
  bool AskASAP;
  /// <summary>
  /// Timer names passed to E.SetTimer and E.GetTimerExpired: AskTimer starts the next question,
  /// ReplyTimer bounds the wait for an answer, and OttoTimer paces the monologue.
  /// </summary>
  const string AskTimer = "ottoAsking";
  const string ReplyTimer = "ottoReply";
  const string OttoTimer = "ottoTimer";

  // Initial sequence Cutscene
  IEnumerator OnEnterRoomAfterFade()
  {
    // Arriving from the credits means the puzzle is done: EndCutscene plays to the end, including
    // its fade-out, and then the game restarts.
    if (R.Previous == R.Credits)
    {
      // Plays a love message of otto
      yield return E.WaitFor(EndCutscene, true);
      // Ends the game
      E.Restart();
    }
    else if (FirstTimeVisited)
    {
      // Wait the character to appear
      yield return E.WaitSkip(1.5f);
      // Otto knocks on the door
      SystemAudio.Play("smash");
      Camera.Shake(2f, 0.2f, 0.15f);
      yield return E.WaitSkip(.5f);
      // The servo turns right
      yield return C.Servo.FaceRight(false);
      // Otto talks
      yield return E.WaitSkip(1f);
      // The text position is moved to a fixed point for this one line and reset right after, so
      // later Master lines go back to the default placement.
      C.Master.SetTextPosition(Point("MasterText"));
      yield return C.Master.Say("You may come back in, servant!", 47);
      C.Master.ResetTextPosition();
      // The doors opens
      yield return E.WaitSkip(0.25f);
      SystemAudio.Play("door");
      // Takes the character to the bedroom, where the loop starts
      yield return E.ChangeRoom(R.Cave);
      // Ending here skips the music setup below, because the room has already changed.
      yield break;
    }
    // Start the room music
    if (R.Previous == R.Kitchen) SystemAudio.PlayMusicSynced("hall", 1, 0);
    else SystemAudio.PlayMusic("hall", 0);
    yield return E.Break;
  }

  // You can't read the book
  IEnumerator OnInteractHotspotBookcase(IHotspot hotspot)
  {
    // Interacting with the bookcase as a whole does nothing; the individual Book hotspots carry
    // the real handlers.
    yield return E.Break;
  }
  IEnumerator OnLookAtHotspotBookcase(IHotspot hotspot)
  {
    yield return C.WalkToClicked();
    yield return C.FaceClicked();
    yield return C.Servo.Say("The master likes to pass as a man of culture.", 87);
    yield return C.Servo.Say("In reality, most of them are fake.", 88);
    yield return C.Servo.Say("And the master is too stupid to store the real ones upright.", 89);
    // Disabling the bookcase hotspot after the first look means this speech is heard only once.
    Hotspot("Bookcase").Clickable = false;
    yield return E.Break;
  }
  IEnumerator OnLookAtHotspotBook1(IHotspot hotspot)
  {
    yield return C.WalkToClicked();
    yield return C.FaceClicked();
    yield return C.Servo.Say("The title is \"Make the most of your horse\", and they mean it.", 90);
    yield return C.Servo.Say("The last chapter teaches how to boil the hooves to make glue.", 91);
    yield return C.Servo.Say("But also the chapter on steaks is good.", 92);
    yield return E.Break;
  }
  IEnumerator OnLookAtHotspotBook2(IHotspot hotspot)
  {
    yield return C.WalkToClicked();
    yield return C.FaceClicked();
    yield return C.Servo.Say("\"Jokes to die for\"", 93);
    yield return C.Servo.Say("A collection of jokes and puns about death and skeletons.", 94);
    yield return C.Otto.Say("Hey, stay away from that book.", 0);
    yield return C.Otto.Say("That's skeleton humor. Not for the fleshy.", 1);
    yield return E.Break;
  }
  IEnumerator OnInteractHotspotBook7(IHotspot hotspot)
  {
    yield return C.WalkToClicked();
    yield return C.Servo.FaceLeft(false);
    SystemAudio.Play("book");
    yield return C.Servo.PlayAnimation("ReachMid");
    // Taking book 7 gives VentriBook, shows the empty-slot prop and disables this hotspot, so the
    // book can only be taken once; SoulMates later hides the slot prop again.
    C.Servo.AddInventory(I.VentriBook);
    Prop("Ventribookhole").Show();
    hotspot.Clickable = false;
    yield return E.Break;
  }
  IEnumerator OnInteractHotspotBook1(IHotspot hotspot)
  {
    yield return C.WalkToClicked();
    yield return C.FaceClicked();
    yield return C.Servo.Say("I hate horses. I'll leave it here.", 95);
    yield return E.Break;
  }
  IEnumerator OnInteractHotspotBook2(IHotspot hotspot)
  {
    yield return C.WalkToClicked();
    yield return C.FaceClicked();
    yield return C.Servo.Say("It's disrespectful towards Otto, to take it.", 96);
    yield return E.Break;
  }
  IEnumerator OnLookAtHotspotBook3(IHotspot hotspot)
  {
    yield return C.WalkToClicked();
    yield return C.FaceClicked();
    yield return C.Servo.Say("\"Chess: a passing fad?\"", 97);
    yield return C.Servo.Say("A brief history of chess and a critique of its flaws.", 98);
    yield return C.Servo.Say("Like how a Bishop can't excommunicate pieces or a Knight is actually a horse.", 99);
    yield return E.Break;
  }
  IEnumerator OnInteractHotspotBook3(IHotspot hotspot)
  {
    yield return C.WalkToClicked();
    yield return C.FaceClicked();
    yield return C.Servo.Say("Why bother, chess will never be popular.", 100);
    yield return E.Break;
  }
  IEnumerator OnLookAtHotspotBook4(IHotspot hotspot)
  {
    yield return C.WalkToClicked();
    yield return C.FaceClicked();
    yield return C.Servo.Say("\"Maggots on rotten flesh\"", 101);
    // If Otto is waiting on the food question (1), reading this title in Servo's own voice counts
    // as butting in and triggers the rebuke. Otherwise the normal remark plays.
    if (AwaitingReply && OttoQuestion == 1)
      yield return E.WaitFor(() => OttoDidntAskYou());
    else
      yield return C.Servo.Say("The author is a strong advocate against cremation.", 102);
    yield return E.Break;
  }
  IEnumerator OnInteractHotspotBook4(IHotspot hotspot)
  {
    yield return C.WalkToClicked();
    yield return C.FaceClicked();
    yield return C.Servo.Say("It would make me long for death even more. I pass.", 103);
    yield return E.Break;
  }
  IEnumerator OnInteractHotspotBook5(IHotspot hotspot)
  {
    yield return C.WalkToClicked();
    yield return C.FaceClicked();
    yield return C.Servo.Say("I stopped feeling emotions a long time ago.", 104);
    yield return E.Break;
  }
  IEnumerator OnLookAtHotspotBook5(IHotspot hotspot)
  {
    yield return C.WalkToClicked();
    yield return C.FaceClicked();
    yield return C.Servo.Say("\"Pure unconditional hatred\"", 105);
    // The same check as the other book looks: question 4 ("fleshy ones") is the one this title
    // answers.
    if (AwaitingReply && OttoQuestion == 4)
      yield return E.WaitFor(() => OttoDidntAskYou());
    else
      yield return C.Servo.Say("Best self-help book I've ever read.", 106);
    yield return E.Break;
  }
  IEnumerator OnInteractHotspotBook6(IHotspot hotspot)
  {
    yield return C.WalkToClicked();
    yield return C.FaceClicked();
    yield return C.Servo.Say("Torture is sadly not among my duties.", 107);
    yield return C.Servo.Say("The master already pays someone else to do it.", 108);
    yield return E.Break;
  }
  IEnumerator OnLookAtHotspotBook6(IHotspot hotspot)
  {
    yield return C.WalkToClicked();
    yield return C.FaceClicked();
    yield return C.Servo.Say("\"Torturing the innocent\"", 109);
    // Question 2 (hobbies) matches this book.
    if (AwaitingReply && OttoQuestion == 2)
      yield return E.WaitFor(() => OttoDidntAskYou());
    else
      yield return C.Servo.Say("The sequel, \"Torturing the guilty\", wasn't as satisfying.", 110);
    yield return E.Break;
  }
  IEnumerator OnLookAtHotspotBook7(IHotspot hotspot)
  {
    yield return C.WalkToClicked();
    yield return C.Servo.FaceLeft(false);
    yield return C.Servo.Say("I remember when this came out.", 111);
    yield return C.Servo.Say("So many people got accused of witchcraft.", 112);
    yield return C.Servo.Say("Fun days.", 113);
    yield return E.Break;
  }
  IEnumerator OnLookAtHotspotBook8(IHotspot hotspot)
  {
    yield return C.WalkToClicked();
    yield return C.FaceClicked();
    yield return C.Servo.Say("\"Black like the plague\"", 114);
    // Question 3 (colour) matches this book.
    if (AwaitingReply && OttoQuestion == 3)
      yield return E.WaitFor(() => OttoDidntAskYou());
    else
      yield return C.Servo.Say("I wonder if we had any mass death events in these two centuries.", 115);
    yield return E.Break;
  }
  IEnumerator OnInteractHotspotBook8(IHotspot hotspot)
  {
    yield return C.WalkToClicked();
    yield return C.FaceClicked();
    yield return C.Servo.Say("It's my master's favorite book. I'll leave it here.", 116);
    yield return E.Break;
  }
  /// <summary>
  /// Checked every frame, and the AskTimer branch comes first, so a monologue line never starts on
  /// a frame when a question is due.
  /// </summary>
  void Update()
  {
    // Otto asking a new question
    if (E.GetTimerExpired(AskTimer) || AskASAP)
    {
      // Checking that otto is not talking on top of ventriloquist-ing
      if (C.Otto.Talking)
      {
        // Asking now would talk over Otto's current line, so the question is deferred and retried
        // on the next frames.
        AskASAP = true;
        return;
      }
      AskASAP = false;
      // Runs as a separate coroutine, so Update returns at once while the question plays in the
      // background.
      E.StartCoroutine(OttoAsking());
    }
    else if (E.GetTimerExpired(OttoTimer))
    {
      // Only if Otto's chatter isn't on hold and he isn't already talking
      if (HoldOttosChatter || C.Otto.Talking)
      {
        // Re-arming for one second retries shortly after the hold lifts or Otto falls silent,
        // instead of dropping the monologue.
        E.SetTimer(OttoTimer, 1f);
        return;
      }
      OttoMonologue();
    }
  }
  // Otto telling a random fact about him
  void OttoMonologue()
  {
    // Unity's integer Random.Range excludes the upper bound, so the values 0 to 9 each pick one of
    // the ten lines with equal chance.
    switch (Random.Range(0, 10))
    {
      case 0: C.Otto.SayBG("I used to have a body, you know.", 2); break;
      case 1: C.Otto.SayBG("I never killed anyone, but not for lack of trying!", 3); break;
      case 2: C.Otto.SayBG("I once came third in a rolling contest.", 4); break;
      case 3: C.Otto.SayBG("I once auditioned for a role in Othello.", 5); break;
      case 4: C.Otto.SayBG("I'm actually distantly related to Satan himself.", 6); break;
      case 5: C.Otto.SayBG("Death isn't everything for me. There's also suffering.", 7); break;
      case 6: C.Otto.SayBG("I'm a good listener, for someone who doesn't have ears.", 8); break;
      case 7: C.Otto.SayBG("I think shins are overrated.", 9); break;
      case 8: C.Otto.SayBG("I used to be very self conscious about my teeth.", 10); break;
      case 9: C.Otto.SayBG("You know the Jolly Roger? I met him once, great guy.", 11); break;
    }
    // Each line schedules the next one 15 seconds later, so once SoulMates first arms OttoTimer
    // the chatter keeps looping.
    E.SetTimer(OttoTimer, 15);
  }



  // Otto didn't ask you to call him out
  IEnumerator OttoDidntAskYou()
  {
    // Clearing AwaitingReply and the reply timer first means UpdateBlocking's timeout branch,
    // which needs AwaitingReply, can no longer fire for this question.
    AwaitingReply = false;
    E.SetTimer(ReplyTimer, 0);
    yield return C.Otto.Say("I didn't ask *you*.", 12);
    yield return C.Otto.Say("Please stay away from my conversation.", 13);
    // Speaking a title in Servo's own voice breaks the streak, and a fresh question follows one
    // second after the rebuke.
    ConsecutiveReplies = 0;
    E.SetTimer(AskTimer, 1);
  }
  // This answer makes no sense, resetting question
  IEnumerator ThisMakesNoSense()
  {
    // Reached when a skull-voiced answer does not fit the open question; like the rebuke, it
    // closes the question, resets the streak and asks again one second later.
    AwaitingReply = false;
    E.SetTimer(ReplyTimer, 0);
    yield return C.Otto.Say("Uhh... what?", 14);
    yield return E.Wait(0.25f);
    ConsecutiveReplies = 0;
    yield return C.Otto.Say("Let's try another topic.", 15);
    E.SetTimer(AskTimer, 1);
  }
  // Otto asks a new question
  IEnumerator OttoAsking()
  {
    // Questions advance in order and wrap: after 5 comes (5 + 1) % 6 = 0. The skull intro sets
    // OttoQuestion to -1, so the first question is (-1 + 1) % 6 = 0, the travel one.
    OttoQuestion = (OttoQuestion + 1) % 6;
    switch (OttoQuestion)
    {
      // SayBG does not block, which is why the wait further down is needed to tell when he has
      // finished.
      case 0: C.Otto.SayBG("If you could travel anywhere, where would you go?", 16); break;
      case 1: C.Otto.SayBG("What's your favorite food?", 17); break;
      case 2: C.Otto.SayBG("Do you have any hobbies?", 18); break;
      case 3: C.Otto.SayBG("Your favorite color?", 19); break;
      case 4: C.Otto.SayBG("What do you think of the fleshy ones?", 20); break;
      case 5: C.Otto.SayBG("If you could meet any historical figure, who would you choose?", 21); break;
    }
    // AwaitingReply is set while the question is still being spoken, so the player may answer
    // early. The 8-second ReplyTimer only starts once Otto stops talking.
    AwaitingReply = true;
    yield return E.WaitWhile(() => C.Otto.Talking);
    E.SetTimer(ReplyTimer, 8);
  }
  IEnumerator OnUseInvCharacterOtto(ICharacter character, IInventory item)
  {
    // The branches are checked in order: a non-grumpy Otto refuses everything, then VentriBook and
    // Skull get their own replies before the busy check on the Horse prop.
    if (!Globals.OttoGrumpy)
    {
      yield return C.FaceClicked();
      yield return C.Servo.Say("I'd rather leave him alone.", 117);
    }
    else if (item == I.VentriBook)
    {
      yield return C.FaceClicked();
      yield return C.Servo.Say("I wouldn't know what to say to him.", 118);
    }
    else if (item == I.Skull)
    {
      yield return C.WalkToClicked();
      yield return C.FaceClicked();
      // Intro
      if (E.FirstOccurrence("knowSkull"))
      {
        yield return C.Servo.Say("Hey Otto, I brought you company.", 119);
        yield return C.Otto.Say("Ooh, who's this lovely lady?", 22);
        yield return C.Servo.Say("She's... uh, a friend of mine.", 120);
        yield return C.Otto.Say("Make her sit, I want to get to know her.", 23);
        OttoQuestion = -1;
      }
      else
      {
        yield return C.Servo.Say("Why don't you try to converse with her again?", 121);
        yield return C.Otto.Say("Why not, anything except talking to you.", 24);
      }
      yield return C.Servo.WalkTo(Point("Chair"));
      yield return C.Servo.FaceLeft(false);
      SystemAudio.Play("pickup");
      yield return C.Servo.PlayAnimation("ReachMid");
      Prop("Horse").Show();
      C.Servo.RemoveInventory(item);
      // The first question comes 2 seconds after the skull is seated.
      E.SetTimer(AskTimer, 2);
    }
    else if (Prop("Horse").Visible)
    {
      // Any other item while the skull sits on the chair gets the "busy" reply.
      yield return C.WalkToClicked();
      yield return C.FaceClicked();
      yield return E.WaitFor(OttoSpeaks);
    }
    else
    {
      yield return C.WalkToClicked();
      yield return C.FaceClicked();
      yield return C.Otto.Say("I'm not interested in your offerings.", 25);
    }
    yield return E.Break;
  }
  IEnumerator TakeSkull()
  {
    // Mirrors the seating steps in reverse order: walk to the chair, reach, hide the Horse prop
    // and give the Skull back to Servo.
    yield return C.Servo.WalkTo(Point("Chair"));
    yield return C.Servo.FaceLeft(false);
    SystemAudio.Play("pickup");
    yield return C.Servo.PlayAnimation("ReachMid");
    Prop("Horse").Hide();
    C.Servo.AddInventory(I.Skull);
  }
  IEnumerator UpdateBlocking()
  {
    // Runs as long as something blocks player input
    if (E.GetTimerExpired(ReplyTimer) && AwaitingReply)
    {
      // Runs when ReplyTimer has expired with the question still open. Clearing AwaitingReply
      // first means this branch runs only once for that timeout, then Otto hands the skull back
      // and the asking stops until it is seated again.
      AwaitingReply = false;
      yield return C.Otto.Say("You know what, this friend of yours isn't that interesting to talk to.", 26);
      yield return C.Otto.Say("Do me a favor and take her back.", 27);
      yield return E.WaitFor(() => TakeSkull());
    }
    yield return E.Break;
  }
  IEnumerator OnLookAtHotspotBook9(IHotspot hotspot)
  {
    yield return C.WalkToClicked();
    yield return C.FaceClicked();
    yield return C.Servo.Say("\"The scorching flames of Hell\"", 122);
    if (AwaitingReply && OttoQuestion == 0)
      yield return E.WaitFor(() => OttoDidntAskYou());
    else
      yield return C.Servo.Say("I like how the book implies that there's no alternative.", 123);
    yield return E.Break;
  }
  IEnumerator OnInteractHotspotBook9(IHotspot hotspot)
  {
    yield return C.WalkToClicked();
    yield return C.FaceClicked();
    yield return C.Servo.Say("It's useless. I can't die as long as my master lives.", 124);
    yield return E.Break;
  }
  IEnumerator OnLookAtHotspotBook10(IHotspot hotspot)
  {
    yield return C.WalkToClicked();
    yield return C.FaceClicked();
    yield return C.Servo.Say("\"Henry VIII\"", 125);
    if (AwaitingReply && OttoQuestion == 5)
      yield return E.WaitFor(() => OttoDidntAskYou());
    else
      yield return C.Servo.Say("I don't think my master ever read this one.", 126);
    yield return E.Break;
  }
  IEnumerator OnInteractHotspotBook10(IHotspot hotspot)
  {
    yield return C.WalkToClicked();
    yield return C.FaceClicked();
    yield return C.Servo.Say("I'm not into theatrical plays.", 127);
    yield return E.Break;
  }


  /// <summary>
  /// Used by every book when VentriBook is applied with no open question.
  /// </summary>
  IEnumerator NoVentriloquism()
  {
    yield return C.Servo.Say("Is this really the right time to do some ventriloquist reading?", 128);
  }

  IEnumerator OnUseInvHotspotBook1(IHotspot hotspot, IInventory item)
  {
    if (item == I.VentriBook)
    {
      yield return C.WalkToClicked();
      yield return C.FaceClicked();
      // Books 1 to 3 answer none of the six questions, so with a question open the skull's reading
      // always ends in ThisMakesNoSense, which clears AwaitingReply and the reply timer itself.
      if (AwaitingReply)
      {
        yield return C.SkullVoice.Say("\"Make the most of your horse\"", 0);
        yield return E.WaitFor(() => ThisMakesNoSense());
      }
      else
      {
        yield return E.WaitFor(() => NoVentriloquism());
      }
    }
    yield return E.Break;
  }


  IEnumerator OnUseInvHotspotBook2(IHotspot hotspot, IInventory item)
  {
    if (item == I.VentriBook)
    {
      yield return C.WalkToClicked();
      yield return C.FaceClicked();
      if (AwaitingReply)
      {
        yield return C.SkullVoice.Say("\"Jokes to die for\"", 1);
        yield return E.WaitFor(() => ThisMakesNoSense());
      }
      else
      {
        yield return E.WaitFor(() => NoVentriloquism());
      }
    }
    yield return E.Break;
  }

  IEnumerator OnUseInvHotspotBook3(IHotspot hotspot, IInventory item)
  {
    if (item == I.VentriBook)
    {
      yield return C.WalkToClicked();
      yield return C.FaceClicked();
      if (AwaitingReply)
      {
        yield return C.SkullVoice.Say("\"Chess: a passing fad?\"", 2);
        yield return E.WaitFor(() => ThisMakesNoSense());
      }
      else
      {
        yield return E.WaitFor(() => NoVentriloquism());
      }
    }
    yield return E.Break;
  }
  IEnumerator OnUseInvHotspotBook4(IHotspot hotspot, IInventory item)
  {
    if (item == I.VentriBook)
    {
      yield return C.WalkToClicked();
      yield return C.FaceClicked();
      if (AwaitingReply)
      {
        // Books 4 to 10 close the question before the skull speaks, so the timeout branch, which
        // needs AwaitingReply, cannot fire for this question during the answer.
        AwaitingReply = false;
        E.SetTimer(ReplyTimer, 0);
        yield return C.SkullVoice.Say("\"Maggots on rotten flesh\"", 3);
        // Only question 1 fits this title. For example, with ConsecutiveReplies at 2 a fitting
        // answer makes it 3 and SoulMates runs; at 0 or 1 NewQuestion keeps the count and asks
        // again one second later.
        if (OttoQuestion != 1)
          yield return E.WaitFor(() => ThisMakesNoSense());
        else
        {
          yield return C.Otto.Say("Ooh, tasty!", 28);
          ConsecutiveReplies++;
          if (ConsecutiveReplies == 3)
            yield return E.WaitFor(() => SoulMates());
          else
            yield return E.WaitFor(() => NewQuestion());
        }
      }
      else
      {
        yield return E.WaitFor(() => NoVentriloquism());
      }
    }
    yield return E.Break;
  }
  IEnumerator NewQuestion()
  {
    // Leaves ConsecutiveReplies untouched, so the streak carries into the next question.
    AwaitingReply = false;
    yield return C.Otto.Say("Let's see, what else...", 29);
    E.SetTimer(AskTimer, 1);
  }
  IEnumerator SoulMates()
  {
    // Clearing OttoGrumpy changes Otto's look text and lets OnInteractCharacterOtto open the
    // dungeon. No new AskTimer is set, so the questions stop here.
    Globals.OttoGrumpy = false;
    AwaitingReply = false;
    yield return C.Otto.Say("I feel we have a connection!", 30);
    yield return C.Otto.Say("I haven't felt this warm in centuries!", 31);
    yield return C.Otto.Say("Now, let me talk a bit about me...", 32);
    // Starts the monologue loop two seconds on, which then re-arms itself every 15 seconds.
    E.SetTimer(OttoTimer, 2);
    yield return E.WaitSkip(.5f);
    yield return C.Servo.Say("I guess I won't need this anymore.", 129);
    yield return C.Servo.FaceLeft(false);
    // Servo puts VentriBook back, and hiding the slot prop shows the shelf as full again.
    C.Servo.RemoveInventory(I.VentriBook);
    SystemAudio.Play("book");
    yield return C.Servo.PlayAnimation("ReachMid");
    Prop("Ventribookhole").Hide();
  }
  IEnumerator OnUseInvHotspotBook5(IHotspot hotspot, IInventory item)
  {
    if (item == I.VentriBook)
    {
      yield return C.WalkToClicked();
      yield return C.FaceClicked();
      if (AwaitingReply)
      {
        AwaitingReply = false;
        E.SetTimer(ReplyTimer, 0);
        yield return C.SkullVoice.Say("\"Pure unconditional hatred\"", 4);
        // Question 4 is the only one this title answers.
        if (OttoQuestion != 4)
          yield return E.WaitFor(() => ThisMakesNoSense());
        else
        {
          yield return C.Otto.Say("I feared I was the only one!", 33);
          ConsecutiveReplies++;
          if (ConsecutiveReplies == 3)
            yield return E.WaitFor(() => SoulMates());
          else
            yield return E.WaitFor(() => NewQuestion());
        }
      }
      else
      {
        yield return E.WaitFor(() => NoVentriloquism());
      }
    }
    yield return E.Break;
  }
  IEnumerator OnUseInvHotspotBook6(IHotspot hotspot, IInventory item)
  {
    if (item == I.VentriBook)
    {
      yield return C.WalkToClicked();
      yield return C.FaceClicked();
      if (AwaitingReply)
      {
        AwaitingReply = false;
        E.SetTimer(ReplyTimer, 0);
        yield return C.SkullVoice.Say("\"Torturing the innocent\"", 5);
        // Question 2 is the only one this title answers.
        if (OttoQuestion != 2)
          yield return E.WaitFor(() => ThisMakesNoSense());
        else
        {
          yield return C.Otto.Say("Oh, it's great fun! Maybe we could do it together.", 34);
          ConsecutiveReplies++;
          if (ConsecutiveReplies == 3)
            yield return E.WaitFor(() => SoulMates());
          else
            yield return E.WaitFor(() => NewQuestion());
        }
      }
      else
      {
        yield return E.WaitFor(() => NoVentriloquism());
      }
    }
    yield return E.Break;
  }
  IEnumerator OnUseInvHotspotBook8(IHotspot hotspot, IInventory item)
  {
    if (item == I.VentriBook)
    {
      yield return C.WalkToClicked();
      yield return C.FaceClicked();
      if (AwaitingReply)
      {
        AwaitingReply = false;
        E.SetTimer(ReplyTimer, 0);
        yield return C.SkullVoice.Say("\"Black like the plague\"", 6);
        // Question 3 is the only one this title answers.
        if (OttoQuestion != 3)
          yield return E.WaitFor(() => ThisMakesNoSense());
        else
        {
          yield return C.Otto.Say("Mine too!", 35);
          ConsecutiveReplies++;
          if (ConsecutiveReplies == 3)
            yield return E.WaitFor(() => SoulMates());
          else
            yield return E.WaitFor(() => NewQuestion());
        }
      }
      else
      {
        yield return E.WaitFor(() => NoVentriloquism());
      }
    }
    yield return E.Break;
  }
  IEnumerator OnUseInvHotspotBook9(IHotspot hotspot, IInventory item)
  {
    if (item == I.VentriBook)
    {
      yield return C.WalkToClicked();
      yield return C.FaceClicked();
      if (AwaitingReply)
      {
        AwaitingReply = false;
        E.SetTimer(ReplyTimer, 0);
        yield return C.SkullVoice.Say("\"The scorching flames of Hell\"", 7);
        // Question 0 is the only one this title answers.
        if (OttoQuestion != 0)
          yield return E.WaitFor(() => ThisMakesNoSense());
        else
        {
          yield return C.Otto.Say("I've been there once, absolutely stunning.", 36);
          ConsecutiveReplies++;
          if (ConsecutiveReplies == 3)
            yield return E.WaitFor(() => SoulMates());
          else
            yield return E.WaitFor(() => NewQuestion());
        }
      }
      else
      {
        yield return E.WaitFor(() => NoVentriloquism());
      }
    }
    yield return E.Break;
  }
  IEnumerator OnUseInvHotspotBook10(IHotspot hotspot, IInventory item)
  {
    if (item == I.VentriBook)
    {
      yield return C.WalkToClicked();
      yield return C.FaceClicked();
      if (AwaitingReply)
      {
        AwaitingReply = false;
        E.SetTimer(ReplyTimer, 0);
        yield return C.SkullVoice.Say("\"Henry VIII\"", 8);
        // Question 5 is the only one this title answers.
        if (OttoQuestion != 5)
          yield return E.WaitFor(() => ThisMakesNoSense());
        else
        {
          yield return C.Otto.Say("Great choice! I love tyrants.", 37);
          ConsecutiveReplies++;
          if (ConsecutiveReplies == 3)
            yield return E.WaitFor(() => SoulMates());
          else
            yield return E.WaitFor(() => NewQuestion());
        }
      }
      else
      {
        yield return E.WaitFor(() => NoVentriloquism());
      }
    }
    yield return E.Break;
  }

  // Falling through the floor to the dungeon
  IEnumerator OnInteractHotspotDungeon(IHotspot hotspot)
  {
    yield return C.WalkToClicked();
    yield return C.FaceClicked();
    yield return E.ChangeRoom(R.Dungeon);
    yield return E.Break;
  }
  IEnumerator OnLookAtHotspotDungeon(IHotspot hotspot)
  {
    // Consumes the look click so no other response runs for it.
    yield return E.ConsumeEvent;
  }


  // Talking to Otto
  IEnumerator OnInteractCharacterOtto(ICharacter character)
  {
    yield return C.WalkToClicked();
    yield return C.FaceClicked();
    // Once the dungeon is open Servo refuses to talk. While Otto is grumpy he is either busy with
    // the seated skull or opens the WithOtto dialog.
    if (Globals.DungeonAccessible) yield return C.Servo.Say("I don't want nor need to talk to him anymore.", 130);
    else if (Globals.OttoGrumpy && Prop("Horse").Visible) yield return E.WaitFor(OttoSpeaks);
    else if (Globals.OttoGrumpy) D.WithOtto.Start();
    else // If he's being interviewed
    {
      // Holding the chatter keeps monologue lines from overlapping this scripted exchange; it is
      // released at the end.
      HoldOttosChatter = true;
      yield return C.Servo.Say("Hello, Otto.", 131);
      yield return C.Otto.Say("Oh, hey there.", 38);
      yield return C.Servo.Say("I need to enter the dungeon.", 132);
      yield return C.Otto.Say("Yeah, do as you like.", 39);
      SystemAudio.Play("wall");
      // The wall's opening animation plays to completion, then the prop's animation is set to the
      // open state so it stays open.
      yield return Prop("Wall").PlayAnimation("wallup");
      Prop("Wall").Animation = "wallopen";
      yield return C.Otto.Say("Now excuse me, but I'm talking to this lovely lady here.", 40);
      // The flag, plus swapping the clickable Dungeon and Fireplace hotspots, makes the dungeon
      // reachable and stops this branch from running again.
      Globals.DungeonAccessible = true;
      Hotspot("Dungeon").Clickable = true;
      Hotspot("Fireplace").Clickable = false;
      HoldOttosChatter = false;
    }
    yield return E.Break;
  }
  IEnumerator OnLookAtHotspotBedroom(IHotspot hotspot)
  {
    yield return E.ConsumeEvent;
  }
  IEnumerator OnLookAtHotspotKitchen(IHotspot hotspot)
  {
    yield return E.ConsumeEvent;
  }
  IEnumerator OnLookAtPropChess(IProp prop)
  {
    yield return C.WalkToClicked();
    yield return C.FaceClicked();
    yield return C.Servo.Say("There are no pieces around.", 133);
    yield return E.Break;
  }
  IEnumerator OnLookAtHotspotStatueL(IHotspot hotspot)
  {
    yield return C.WalkToClicked();
    yield return C.FaceClicked();
    yield return C.Servo.Say("I can't imagine walking around in one of these.", 134);
    yield return E.Break;
  }
  IEnumerator OnLookAtHotspotStatueR(IHotspot hotspot)
  {
    yield return C.WalkToClicked();
    yield return C.FaceClicked();
    yield return C.Servo.Say("They do nothing for the flow of the space.", 135);
    yield return E.Break;
  }
  IEnumerator OnLookAtHotspotShield(IHotspot hotspot)
  {
    yield return C.FaceClicked();
    yield return C.Servo.Say("It's the master's family crest.", 136);
    yield return E.Break;
  }
  IEnumerator OnLookAtHotspotFireplace(IHotspot hotspot)
  {
    yield return C.WalkToClicked();
    yield return C.FaceClicked();
    yield return C.Servo.Say("This is actually the secret entrance to the dungeon.", 137);
    yield return C.Servo.Say("Otto is guarding it as usual.", 138);
    yield return E.Break;
  }
  IEnumerator OnLookAtCharacterOtto(ICharacter character)
  {
    yield return C.FaceClicked();
    yield return C.Servo.Say("That's Otto.", 139);
    // The remark follows the puzzle state: grumpy before SoulMates, courting the seated skull
    // after it.
    if (Globals.OttoGrumpy) yield return C.Servo.Say("He looks very grumpy.", 140);
    else yield return C.Servo.Say("He's trying to seduce a horse.", 141);
    yield return E.Break;
  }
  IEnumerator OnUseInvHotspotBedroom(IHotspot hotspot, IInventory item)
  {
    // Using items on the exits is consumed silently.
    yield return E.ConsumeEvent;
  }
  IEnumerator OnUseInvHotspotDungeon(IHotspot hotspot, IInventory item)
  {
    yield return E.ConsumeEvent;
  }
  IEnumerator OnUseInvHotspotKitchen(IHotspot hotspot, IInventory item)
  {
    yield return E.ConsumeEvent;
  }

  // Otto refusing to be interrupted while busy
  public IEnumerator OttoSpeaks()
  {
    // Public so callers can run it through E.WaitFor, as OnUseInvCharacterOtto and
    // OnInteractCharacterOtto do.
    yield return C.Otto.Say("Not now, I'm having a conversation.", 41);
    yield return E.Break;
  }


  // The final love speech
  public IEnumerator EndCutscene()
  {
    // Played only from OnEnterRoomAfterFade after the credits, and the fade-out at the end leaves
    // the screen black before the restart.
    yield return E.WaitSkip(.5f);
    yield return C.Otto.Say("You know, I really feel we're made for each other.", 42);
    yield return E.WaitSkip(.5f);
    yield return C.Otto.Say("Maybe I'm running too fast, but...", 43);
    yield return E.WaitSkip(.25f);
    yield return C.Otto.Say("...will you marry me?", 44);
    yield return E.WaitSkip(2f);
    yield return C.Otto.Say("It's ok, you don't have to answer now.", 45);
    yield return E.WaitSkip(2f);
    yield return C.Otto.Say("I'm sorry, I didn't want to pressure you.", 46);
    yield return E.WaitSkip(1.5f);
    yield return C.Otto.Say("I feel so stupid now.", 47);
    yield return E.FadeOut(.5f, true);
    yield return E.Break;
  }


  // Clicking the chess
  IEnumerator OnInteractPropChess(IProp prop)
  {
    yield return E.Break;
  }
  // Using something on the chess
  IEnumerator OnUseInvPropChess(IProp prop, IInventory item)
  {
    // Only the pawn and knight items get a remark, and any other item used on the board does
    // nothing.
    if (item == I.Pawns || item == I.PawnsGlued || item == I.Knight)
    {
      yield return C.WalkToClicked();
      yield return C.FaceClicked();
      yield return C.Servo.Say("Why bother? Nobody knows how to play anyway.", 142);
    }
    yield return E.Break;
  }

}
