/*
 * Drives one avatar in one of two modes. A remote avatar is set up with SetRemote, receives
 * network samples through SetTargetData, and eases toward them every frame. The local avatar is
 * set up with SetClient: it hides its own visuals, lets a TouchNavigationController move and turn
 * it through UpdatePosition and UpdateRotation, keeps the camera on its position, and broadcasts
 * its pose and pointer state every 0.25 s. The mode depends only on whether a navigation
 * controller exists, so SetClient decides which branch Update and FixedUpdate take from then on.
 */
using WelveRa.Interaction;
using WelveRa.UI.NavigationView;
using System;
using UnityEngine;

namespace WelveRa.Services.Multiuser
{
    /// <summary>
    /// Avatar transform manipulation and visual design control.
    /// </summary>
    public class Avatar : MonoBehaviour, IAvatarInputReceiver
    {
        /// <summary>
        /// Base speed per unit of input, before scaling by _scale; with _scale 0.5, UpdatePosition
        /// moves at 1.75.
        /// </summary>
        private const float WALKING_SPEED = 3.5f;
        private const int NETWORK_BROADCAST_RATE = 4;

        #region Serialized Variables
        [Header("Dependencies - Local")]
        [SerializeField]
        private Transform _headTransform;
        [SerializeField]
        private GameObject _headSet;
        [SerializeField]
        private Transform _bodyTransform;
        [SerializeField]
        private AvatarNameTag _avatarNameTag;
        [SerializeField]
        private AvatarPointer _avatarPointer;
        #endregion

        /// <summary>
        /// For a remote avatar, the pose it eases toward. For the local avatar, the pose last
        /// written from input, which is the pose that gets broadcast.
        /// </summary>
        private Vector3 _targetPosition;
        private Quaternion _currentRotation, _targetRotation;
        private INavigationController _navigationController;
        private INetworkService _networkService;
        private string _caseName;
        private string _userName;
        private Transform _cameraTransform;
        private Rigidbody _rigidbody;
        private bool _pointerState;
        /// <summary>
        /// The marker scaling ratio read in Start; it scales the avatar, its walking speed and its
        /// pointer.
        /// </summary>
        private float _scale = 1f;

        private void Start()
        {
            // Targets start at the current pose, so easing begins from where the avatar was placed
            // instead of from the origin.
            _targetPosition = transform.position;
            _currentRotation = transform.rotation;
            _targetRotation = _currentRotation;

            var mrService = ServiceLocator.GetMixedRealityService();
            var markerObject = mrService.GetUniversalMarkerObject();
            _scale = markerObject.GetScalingRatio();

            transform.localScale = Vector3.one * _scale;
            _avatarPointer.SetScaleRatio(_scale);            
        }

        /// <summary>
        /// Receives data from the AvatarDataContainer.
        /// </summary>
        public void SetTargetData(AvatarDataContainer data)
        {
            // The local avatar ignores network samples; its pose comes only from input.
            if (IsClient) return;

            _targetPosition = data.Position;
            _targetRotation = data.Rotation;

            // Name and pointer are applied on every sample, so a remote rename or pointer toggle
            // shows on the next update.
            SetAvatarName(data.UserName);
            _avatarPointer.EnablePointer(data.PointerState);
        }

        private void SetAvatarName(string userName)
        {
            name = "Avatar_" + userName;
            _avatarNameTag.SetName(userName);
        }
        
        private void Update()
        {
            // Rotation and camera follow run per frame. Position is moved in FixedUpdate because
            // it goes through the Rigidbody.
            if (IsClient)
            {
                _navigationController.UpdateRotation();
                _cameraTransform.position = transform.position;
            }
            else
            {
                // Uses a factor of 2 × deltaTime; at 60 fps that is about 0.033, so each frame
                // closes about 3.3% of the remaining gap without overshooting.
                UpdateValues(Time.deltaTime * 2);
            }  
        }

        private void FixedUpdate()
        {
            if (IsClient)
            {
                _navigationController.UpdatePosition();
            }
        }

        /// <summary>
        /// True only after SetClient has created the navigation controller; remote avatars never
        /// get one.
        /// </summary>
        private bool IsClient
        {
            get { return _navigationController != null; }
        }

        private void UpdateValues(float progress)
        {
            // Positions are exchanged in the parent's local space: the local avatar broadcasts its
            // localPosition, so remote avatars apply it as localPosition.
            transform.localPosition = Vector3.Lerp(transform.localPosition, _targetPosition, progress);

            // Compensate for head looking up and around, move the body towards camera
            _currentRotation = Quaternion.Lerp(_currentRotation, _targetRotation, progress);
            // For example, a target with pitch 20 and yaw 90 turns the whole body to yaw 90, while
            // only the head pitches by 20.
            Vector3 angles = _currentRotation.eulerAngles;
            transform.rotation = Quaternion.Euler(new Vector3(0, angles.y, 0));
            _headTransform.localRotation = Quaternion.Euler(new Vector3(angles.x, 0, 0));       
        }

        #region Overrides

        /// <summary>
        /// Initializes the avatar as a remote, meaning that it will not send data.
        /// </summary>
        public void SetRemote(string caseName)
        {
            // No user name or navigation controller is set, so IsClient stays false and
            // BroadcastUpdate is never scheduled.
            _caseName = caseName;
        }

        /// <summary>
        /// Initializes the avatar as the local client, meaning that it will only receive input and send data to other remote clients.
        /// Avatar will visibly remain controlled by the user.
        /// </summary>
        public void SetClient(string caseName, string userName, ref Action<bool> onPointerChanged)
        {
            _caseName = caseName;
            _userName = userName;

            // Subscribe and manage ray visibility from outside
            onPointerChanged += OnPointerChanged;

            // Remove stuff from self, makes it look disappear
            SetAvatarName(_userName);
            _headTransform.GetComponent<Renderer>().enabled = false;
            _avatarNameTag.Hide();
            _headSet.SetActive(false);

            _bodyTransform.GetComponent<Renderer>().enabled = false;

            _rigidbody = GetComponent<Rigidbody>();
            // The local avatar's body is made non-kinematic; remote avatars keep the prefab's
            // setting and are placed through their transform.
            _rigidbody.isKinematic = false;

            // Creating the controller makes IsClient true, so from the next frame Update and
            // FixedUpdate take the input path.
            InitializeNavigationController();
            _cameraTransform = ServiceLocator.GetMixedRealityService().GetCameraTransform();

            _networkService = ServiceLocator.GetNetworkService();
            // The first call comes after 1 s and then repeats every 0.25 s, which is four per
            // second. The method is found by its name string, and _networkService must be assigned
            // before the first call.
            InvokeRepeating("BroadcastUpdate", 1, 0.25f);
        }

        private void InitializeNavigationController()
        {
            _navigationController = new TouchNavigationController(this);
        }

        #endregion

        private void OnPointerChanged(bool pointerState)
        {
            _pointerState = pointerState;
            _avatarPointer.EnablePointer(pointerState);
        }

        private void BroadcastUpdate()
        {
            // Sends the target pose. For the local avatar this is the pose written directly by
            // input, with no easing.
            _networkService.BroadcastMessage(_caseName, _userName, _targetPosition, _targetRotation, _pointerState);
        }

        public void UpdatePosition(Vector3 translation)
        {
            // Example: _scale 2 gives speed 7, so input (0,0,1) at deltaTime 0.02 moves 0.14
            // units.
            float speed = WALKING_SPEED * _scale;
            Vector3 translatedMovement = translation * speed * Time.deltaTime;
            // Rotates the input by the avatar's rotation (scale is not applied), so forward input
            // follows the avatar's current yaw.
            Vector3 movementProjectedOnCamPlane = transform.TransformDirection(translatedMovement);
            Vector3 newPosition = transform.localPosition + movementProjectedOnCamPlane;
            // MovePosition takes effect at the next physics step, so the position read on the next
            // line is the pre-move one and the broadcast value trails by one step.
            _rigidbody.MovePosition(newPosition);
            _targetPosition = transform.localPosition;
        }

        public void UpdateRotation(Quaternion rotation)
        {
            // Same yaw/pitch split as UpdateValues, but applied at once with no easing. The full
            // rotation is kept as the target to broadcast.
            transform.rotation = Quaternion.Euler(0, rotation.eulerAngles.y, 0);
            _headTransform.localRotation = Quaternion.Euler(rotation.eulerAngles.x, 0, 0);
            _targetRotation = rotation;
        }

        private void OnDestroy()
        {
            // Stops the repeating BroadcastUpdate so it does not outlive the avatar.
            CancelInvoke();
        }

        /// <summary>
        /// Only the stored name changes locally; the next BroadcastUpdate carries it to other
        /// devices.
        /// </summary>
        public void UpdateLocalUserName(string userName)
        {
            _userName = userName;
            SetAvatarName(_userName);
            // The local user's own name tag stays hidden, as SetClient left it.
            _avatarNameTag.Hide();
        }
    }
}
