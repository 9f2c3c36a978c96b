/*
 * Holds inspector references to a label, three horn sprites, a renderer and an effect.
 */
using UnityEngine;

public class DestructionCounterScript : MonoBehaviour {

    public TextBoxWidthScript label;
    public Sprite horn1;
    public Sprite horn2;
    public Sprite horn3;
    public SpriteRenderer horn;
    public ParticleSystem effect;

}
