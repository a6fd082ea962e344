/*
 * Passes input to the PlatformerCharacter2D on the same object every physics step: crouch while
 * Left Control is held, plus a jump flag that is cleared after each call.
 */
using UnityEngine;

namespace UnityStandardAssets._2D
{
    /// <summary>
    /// Guarantees the component that Awake fetches is present.
    /// </summary>
    [RequireComponent(typeof (PlatformerCharacter2D))]
    public class Platformer2DUserControl : MonoBehaviour
    {
        private PlatformerCharacter2D m_Character;
        private bool m_Jump;


        private void Awake()
        {
            m_Character = GetComponent<PlatformerCharacter2D>();
        }


        private void Update()
        {

        }


        private void FixedUpdate()
        {
            // Read the inputs.
            bool crouch = Input.GetKey(KeyCode.LeftControl);
            // Pass all parameters to the character control script.
            m_Character.Move(crouch, m_Jump);
            // Cleared after each call, so a jump request is passed only once.
            m_Jump = false;

        }
    }
}
