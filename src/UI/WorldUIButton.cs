/*
 * Places a screen-space button over this world object. Once the play screen has initialized, Start
 * instantiates the prefab into the standard play UI just after goZone and wraps it as a play
 * button that the y action also triggers. Presses run onDownCodeEvents. LateUpdate moves the
 * button to follow the object's projected position each frame, and enabling or disabling the
 * component shows or hides the button and fires its events.
 */
using System;
using Assets.Code.Screens;
using Assets.Code.Screens.PlayUI;
using Assets.modules.code_events.Events;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using static com.beltelor.LORVARELLib.Functional.F;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using AdvancedInspector;
using com.beltelor.LORVARELGame.Components.Controller;
using Vector2 = UnityEngine.Vector2;

namespace Assets.Code.UI {
  public class WorldUIButton : MonoBehaviour, IMB_Start, IMB_LateUpdate, IMB_OnDisable, IMB_OnEnable {
    [SerializeField, NotNull, AdvancedInspector.DontAllowSceneObject]
    UIDownUpForwarder prefab;

    [SerializeField, NotNull, CreateDerived, FormerlySerializedAs("codeEvents")]
    CodeEvent[] onDownCodeEvents = CodeEvent.empty;

    [SerializeField, NotNull, CreateDerived]
    CodeEvent[] onEnableCodeEvents = CodeEvent.empty;

    [SerializeField, NotNull, CreateDerived]
    CodeEvent[] onDisableCodeEvents = CodeEvent.empty;

    [SerializeField]
    bool disableOnClick;

    [SerializeField]
    bool turnOnButtonOnEnable;

    [SerializeField]
    bool onlyTouch;

    bool initialized;
    UIDownUpForwarder uiDownUpForwarder;
    Camera camera;

    public void Start() {
      PlayScreen.onPlayScreenInitialized(instance => {
        camera = instance.camera;
        uiDownUpForwarder = Instantiate(prefab);

        foreach (var init in F.opt(instance.playUIInit as StandardPlayUI.Init)) {
          uiDownUpForwarder.transform.SetParent(init.backing.transform, false);
          uiDownUpForwarder.transform.SetSiblingIndex(init.backing.goZone.transform.GetSiblingIndex() + 1);
        }
        
        // Usable only while the forwarder is enabled and active in the hierarchy.
        var b = new PlayUI.PlayUIButton(uiDownUpForwarder,
          new[] { uiDownUpForwarder.gameObject },
          new[] { InputController.playerActions.y },
          null,
          () => uiDownUpForwarder.enabled && uiDownUpForwarder.gameObject.activeInHierarchy
        );

        Action buttonAction = () => {
          onDownCodeEvents.invoke();
          // Disabling the component triggers OnDisable, which hides the button and fires the
          // disable events.
          if (disableOnClick) enabled = false;
        };

        (onlyTouch ? b.onClick : b.onDown).subscribeWhileAlive(gameObject, _ => buttonAction());
        
        // Guards LateUpdate until the camera and forwarder exist, since this callback may run
        // after Start.
        initialized = true;
      });
    }

    /// <summary>
    /// The viewport position (0 to 1) is scaled by the parent's size, with y offset down from the
    /// top edge. For example, viewport (0.5, 0.25) in a 1000×800 parent gives (500, -600).
    /// </summary>
    public void LateUpdate() {
      if (initialized && uiDownUpForwarder) {
        Vector2 viewportPos = camera.WorldToViewportPoint(transform.position);
        RectTransform rt = uiDownUpForwarder.transform as RectTransform;
        Vector2 size = rt.parent.GetComponent<RectTransform>().rect.size;
        float x = viewportPos.x * size.x;
        float y = (viewportPos.y-1) * size.y;
        rt.anchoredPosition = new Vector2(x,y);
      }
    }

    /// <summary>
    /// Before initialization there is no button, so no disable events fire.
    /// </summary>
    public void OnDisable() {
      if (uiDownUpForwarder) {
        uiDownUpForwarder.gameObject.SetActive(false);
        onDisableCodeEvents.invoke();
      }
    }

    /// <summary>
    /// Without turnOnButtonOnEnable, a button hidden by OnDisable stays hidden.
    /// </summary>
    public void OnEnable() {
      if (uiDownUpForwarder && turnOnButtonOnEnable) {
        uiDownUpForwarder.gameObject.SetActive(true);
        onEnableCodeEvents.invoke();
      }
    }
  }
}
