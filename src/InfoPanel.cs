/*
 * Shows short animated banner messages with two label pairs, A and B, that take turns. Each new
 * message goes into the pair not used last, so one message can slide out while the next slides in.
 * ShowLabel puts the label at an entry point, tweens it to a center point, waits the requested
 * time, then starts HideLabel and runs the optional callback. Choosing the alternative position
 * swaps point set 1 for set 2 and uses a larger font. GetMessageForCombine builds localized text
 * for a scoring combine from the player's nickname and a phrase picked by score type and combine
 * shape.
 */
using UnityEngine;
using System.Collections;
using System;
using I2.Loc;

public class InfoPanel : MonoBehaviour
{
    public UILabel infoLabelA;
    public UILabel infoLabelA2;
    public UILabel infoLabelB;
    public UILabel infoLabelB2;

    public Transform entryPoint1;
    public Transform exitPoint1;
    public Transform centerPoint1;

    public Transform entryPoint2;
    public Transform exitPoint2;
    public Transform centerPoint2;

    /// <summary>
    /// Chosen per message; ShowLabel keeps its value for where that message's label exits.
    /// </summary>
    bool alternativePosition;

    /// <summary>
    /// Starts true, so the first message ever shown uses the B labels. ShowNewMessage flips the
    /// value after every call.
    /// </summary>
    bool shownLabelA = true;

    // Use this for initialization
    void Start()
    {
    }

    public void ShowNewMessage(float time, string message, string subMessage, bool altPos = false, Action callback = null)
    {
        // The value goes through the field rather than a parameter. ShowLabel reads it before its
        // first yield, and a coroutine runs synchronously up to that point, so it sees this call's
        // value.
        alternativePosition = altPos;

        if (shownLabelA)
        {
            StartCoroutine(ShowLabel(time, infoLabelB, infoLabelB2, message, subMessage, callback));
        }
        else
        {
            StartCoroutine(ShowLabel(time, infoLabelA, infoLabelA2, message, subMessage, callback));
        }

        shownLabelA = !shownLabelA;
    }

    /// <summary>
    /// Fades the label out and moves and turns it toward the exit point over half a second. The
    /// tweens run by themselves, so this coroutine ends after one frame without waiting for them.
    /// </summary>
    IEnumerator HideLabel(UILabel label, bool altPos)
    {
        TweenAlpha.Begin(label.gameObject, .5f, 0f);
        TweenPosition.Begin(label.gameObject, .5f, altPos ? exitPoint2.localPosition : exitPoint1.localPosition);
        TweenRotation.Begin(label.gameObject, .5f, altPos ? exitPoint2.localRotation : exitPoint1.localRotation);

        yield return null;
    }

    IEnumerator ShowLabel(float time, UILabel label, UILabel subLabel, string message, string subMessage, Action callback = null)
    {
        bool altPos = alternativePosition;
        // The label snaps to the entry point first, so the tween below always starts there, even
        // if the label was still sitting at the previous exit.
        label.gameObject.transform.localPosition = alternativePosition ? entryPoint2.localPosition : entryPoint1.localPosition;
        label.gameObject.transform.localRotation = alternativePosition ? entryPoint2.localRotation : entryPoint1.localRotation;
        label.fontSize = alternativePosition ? 85 : 64;
        
        TweenAlpha.Begin(label.gameObject, .5f, 1f);

        label.text = message;
        // Only the sub label's text is set here; it gets no tween of its own in this method.
        subLabel.text = subMessage;

        TweenPosition.Begin(label.gameObject, .5f, alternativePosition ? centerPoint2.localPosition : centerPoint1.localPosition);
        TweenRotation.Begin(label.gameObject, .5f, alternativePosition ? centerPoint2.localRotation : centerPoint1.localRotation);

        // The wait counts from the moment the 0.5 s in-tweens start. A time shorter than 0.5
        // therefore starts the exit before the label reaches the center.
        yield return new WaitForSeconds(time);

        StartCoroutine(HideLabel(label, altPos));
        // The callback runs right after the exit tweens start, not after they finish, so whatever
        // it triggers overlaps the fade-out.
        if (callback != null)
            callback();
    }

    /// <summary>
    /// Returns the player's nickname joined to a localized phrase. For example, a defense combine
    /// of type horizontal5 gives the text from ScriptLocalization.Get for its key, then a space,
    /// then the nickname. Any combine type not listed under a score type leaves the result as
    /// string.Empty.
    /// </summary>
    public string GetMessageForCombine(int points, Player scoringPlayer, Combine combine, bool myTeam)
    {
        string message = string.Empty;

        // Goalkeeper and defense each have their own phrases, while attack and both share one set.
        switch (combine.typeOfScore)
        {
            case Combine.TypeOfScore.goalkeeper:

                switch (combine.combineType)
                {
                    // All three blocks group the shapes the same way: three in a line; four in a
                    // line or square2; five in a line; horizontal6; the L and T shapes; and
                    // finally square3 with laligacombine. Only horizontal6 has no vertical
                    // counterpart.
                    case Combine.CombineType.horizontal3:
                    case Combine.CombineType.vertical3: message = scoringPlayer.nickname + " " + ScriptLocalization.Get("parece seguro");
                        break;
                    case Combine.CombineType.horizontal4:
                    case Combine.CombineType.vertical4:
                    case Combine.CombineType.square2: message = scoringPlayer.nickname + " " + ScriptLocalization.Get("está concentrado");
                        break;
                    case Combine.CombineType.horizontal5:
                    case Combine.CombineType.vertical5: message = scoringPlayer.nickname + " " + ScriptLocalization.Get("lleva un partido muy serio");
                        break;
                    case Combine.CombineType.horizontal6: message = scoringPlayer.nickname + " " + ScriptLocalization.Get("es un seguro de vida");
                        break;
                    case Combine.CombineType.lcombine1:
                    case Combine.CombineType.lcombine2:
                    case Combine.CombineType.lcombine3:
                    case Combine.CombineType.lcombine4:
                    case Combine.CombineType.tcombine1:
                    case Combine.CombineType.tcombine2:
                    case Combine.CombineType.tcombine3:
                    // The opening '¡' is added here, outside the localized text, while the closing
                    // '!' sits inside the key. The two ends of the exclamation therefore come from
                    // different places.
                    case Combine.CombineType.tcombine4: message = "¡" + scoringPlayer.nickname + " " + ScriptLocalization.Get("es un gran portero!");
                        break;
                    case Combine.CombineType.square3:
                    case Combine.CombineType.laligacombine: message = "¡" + scoringPlayer.nickname + " " + ScriptLocalization.Get("puede ser el salvador!");
                        break;
                }

                break;

            case Combine.TypeOfScore.defense:

                switch (combine.combineType)
                {
                    case Combine.CombineType.horizontal3:
                    case Combine.CombineType.vertical3: message = scoringPlayer.nickname + " " + ScriptLocalization.Get("despeja el balón");
                        break;
                    case Combine.CombineType.horizontal4:
                    case Combine.CombineType.vertical4:
                    case Combine.CombineType.square2: message = scoringPlayer.nickname + " " + ScriptLocalization.Get("está trabajando muy bien");
                        break;
                    case Combine.CombineType.horizontal5:
                    // In this tier and in the L and T tier, the localized phrase comes first and
                    // the nickname ends the sentence.
                    case Combine.CombineType.vertical5: message = ScriptLocalization.Get("¡Gran recuperación de") + " " + scoringPlayer.nickname;
                        break;
                    case Combine.CombineType.horizontal6: message = scoringPlayer.nickname + " " + ScriptLocalization.Get("es un autentico muro");
                        break;
                    case Combine.CombineType.lcombine1:
                    case Combine.CombineType.lcombine2:
                    case Combine.CombineType.lcombine3:
                    case Combine.CombineType.lcombine4:
                    case Combine.CombineType.tcombine1:
                    case Combine.CombineType.tcombine2:
                    case Combine.CombineType.tcombine3:
                    case Combine.CombineType.tcombine4: message = ScriptLocalization.Get("Grandisimo partido de") + " " + scoringPlayer.nickname;
                        break;
                    case Combine.CombineType.square3:
                    case Combine.CombineType.laligacombine: message = "¡" + scoringPlayer.nickname + " " + ScriptLocalization.Get("está siendo imperial!");
                        break;
                }

                break;

            case Combine.TypeOfScore.attack:
            case Combine.TypeOfScore.both:

                switch (combine.combineType)
                {
                    case Combine.CombineType.horizontal3:
                    case Combine.CombineType.vertical3: message = scoringPlayer.nickname + " " + ScriptLocalization.Get("conduce el balón");
                        break;
                    case Combine.CombineType.horizontal4:
                    case Combine.CombineType.vertical4:
                    case Combine.CombineType.square2: message = scoringPlayer.nickname + " " + ScriptLocalization.Get("evita a un contrario");
                        break;
                    case Combine.CombineType.horizontal5:
                    // Here and for horizontal6, the phrase comes first and the nickname comes
                    // last.
                    case Combine.CombineType.vertical5: message = ScriptLocalization.Get("Gran ofensiva de") + " " + scoringPlayer.nickname;
                        break;
                    case Combine.CombineType.horizontal6: message = ScriptLocalization.Get("Nada parece parar a") + " " + scoringPlayer.nickname;
                        break;
                    case Combine.CombineType.lcombine1:
                    case Combine.CombineType.lcombine2:
                    case Combine.CombineType.lcombine3:
                    case Combine.CombineType.lcombine4:
                    case Combine.CombineType.tcombine1:
                    case Combine.CombineType.tcombine2:
                    case Combine.CombineType.tcombine3:
                    case Combine.CombineType.tcombine4: message = "¡" + scoringPlayer.nickname + " " + ScriptLocalization.Get("es una pesadilla para el rival!");
                        break;
                    case Combine.CombineType.square3:
                    case Combine.CombineType.laligacombine: message = "¡" + scoringPlayer.nickname + " " + ScriptLocalization.Get("juega como un balón de oro!");
                        break;
                }

                break;
        }

        return message;
    }
}
