/*
 * Plays a sprite-frame animation: Play rewinds to the first frame and activates the object, then
 * Update steps through paranoidList using each entry's own duration, wrapping around when looping
 * or hiding the object after the last frame.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EffectAnimation : MonoBehaviour
{
    [SerializeField] SpriteRenderer spriteRenderer;
    [SerializeField] bool loop;

    [SerializeField] List<Paranoid> paranoidList = new List<Paranoid>();
    float timer;
    int index;

    [System.Serializable]
    public class Paranoid
    {
        public Sprite sprite;
        public float timer = 0.08f;
    }

    public void Play()
    {
        timer = 0;
        index = 0;
        if ( paranoidList != null && paranoidList.Count > 0 )
        {
            SetSprite( paranoidList[ index ].sprite );
        }
        gameObject.SetActive( true );
    }

    void Update()
    {
        if ( paranoidList.Count <= 0 )
        {
            return;
        }

        if ( !loop && index >= paranoidList.Count )
        {
            return;
        }

        // 区間時間
        timer += Time.deltaTime;

        // Leftover time carries over, so one long frame can skip entries; with 0.08 durations and
        // a 0.2 delta, index advances by two and 0.04 remains.
        while ( timer >= paranoidList[ index ].timer )
        {
            timer -= paranoidList[ index ].timer;

            index++;
            if ( index >= paranoidList.Count )
            {
                index = 0;

                if ( !loop )
                {
                    gameObject.SetActive( false );
                    timer = 0;
                    break;
                }
            }
        }

        SetSprite( paranoidList[ index ].sprite );
    }

    void SetSprite( Sprite sprite )
    {
        // Avoids reassigning, every frame, a sprite that is already shown.
        if ( spriteRenderer == null || spriteRenderer.sprite == sprite )
        {
            return;
        }
        spriteRenderer.sprite = sprite;
    }

}
