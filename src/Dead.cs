/*
 * Animator state behaviour that overrides no callbacks, so it adds nothing.
 */
using UnityEngine;

public class Dead : StateMachineBehaviour {


}
