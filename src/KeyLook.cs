/*
 * Turns the object about its vertical axis each frame by the Horizontal input axis times
 * sensitivityX, and stops any attached Rigidbody from rotating it.
 */
using UnityEngine;
 
[AddComponentMenu("Camera-Control/Key Look")]
public class KeyLook : MonoBehaviour {
 
        public float sensitivityX = 15F;
 
        public float minimumX = -360F;
        public float maximumX = 360F;
 
        void Update (){
                transform.Rotate(0, Input.GetAxis("Horizontal")* sensitivityX ,0);
        }
 
        void Start (){
                if (GetComponent<Rigidbody>())
                {
                        GetComponent<Rigidbody>().freezeRotation = true;
                }
        }
}
