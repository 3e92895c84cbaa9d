using Assets.Code.Models;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;
using UnityEngine.Audio;

namespace Assets.Code.Cars {
  public sealed record CarSprites(Sprite body, Sprite wheel);

  public static class CarBindingExts {
    /** The car's art; blank sprites stand in for it. */
    public static CarSprites loadCarSprites(this CarBinding car) => new CarSprites(new Sprite(), new Sprite());
  }

  public class BaseCarWithWheels : MonoBehaviour {
    [SerializeField] float speed = 5;
    readonly Subject<Collision2D> _collisions = new Subject<Collision2D>();
    public IObservable<Collision2D> collisions => _collisions;
    /** Gas pedal: the car drives forward while it is held. */
    public bool gas { get; set; }
    public Option<Tpl<CarBinding, CarSprites, AudioMixerGroup>> car { get; private set; }

    public void init(
      bool isPlayer, Option<WorldBinding.PlayerHp> hp, Option<Tpl<CarBinding, CarSprites, AudioMixerGroup>> car,
      LevelNumber level
    ) => this.car = car;

    public void OnCollisionEnter2D(Collision2D collision) => _collisions.push(collision);

    public void Update() {
      if (gas) transform.position += new Vector3(speed * Time.deltaTime, 0);
    }
  }

  /** Holds the gas of its car once told to go. */
  public class CarAutoPlay : MonoBehaviour {
    public BaseCarWithWheels car;
    public bool go;

    public void Update() {
      if (go) car.gas = true;
    }
  }
}
