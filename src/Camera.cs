using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TalbeNor
{
    //This is to be used by classes that will MOVE CAMERAS.
    //This file acts as the controler so that there's only one camera that uses the ProjectionMatrix.

    enum ECameraStereoPass
    {
        STEREO_PASS_NONE,
        STEREO_PASS_LEFT,
        STEREO_PASS_RIGHT
    }

    struct CameraWaypoint //where the camera should be and anticipate
    {
        public Vector3 m_v3fPosition;
        public Vector3 m_v3fTarget;
        public float m_fFov;
        public bool m_bStop; //if this is the position of a prepend- false. if it is the final wp, 1.

        public CameraWaypoint(Vector3 v3fPosition, Vector3 v3fTarget, float fFov, bool bStop)
        {
            m_v3fPosition = v3fPosition;
            m_v3fTarget = v3fTarget;
            m_fFov = fFov;
            m_bStop = bStop;
        }
    }

    /// <summary>
    /// Holds one position and target, a projection built from the FOV in degrees, and a waypoint
    /// list that Update walks through. Stereo passes shift the eye sideways along the camera's
    /// horizontal.
    /// </summary>
    class Camera
    {
        Vector3         m_v3fPosition;
        public Vector3  m_v3fTarget;

        //ViewMatrix is the position and target.
        public Matrix m_ProjMatrix;
        Matrix m_ViewMatrix;

        public string m_sName; //unique to each camera

        World m_World; //who controls us?

        //only cameras that are stereo paired get a StereoPass.
        ECameraStereoPass m_eStereoPass;
        float m_fStereoOffset; //this is an absolute value.

        //variables for camera projection matrix
        float m_fFOV;
        Vector3 m_v3fUpVector;

        protected List<CameraWaypoint> m_aWayPoints;
        bool m_bIsMoving;        //using a flag variable instead of testing list size saves us some execution time.
        float m_fMovingSpeed;    //How fast do we traverse the waypoint list?
        int m_iCurrentWaypoint;  //where in the list am I targetting?
        CameraWaypoint m_LastWayPoint; //where have we been?

        //Camera constructor
        public Camera(World world, string sName)
        {
            m_sName = sName;
            m_World = world;

            m_v3fPosition = Vector3.Zero;
            m_v3fTarget = Vector3.Zero;
            m_v3fTarget.Z -= 1;

            m_eStereoPass = ECameraStereoPass.STEREO_PASS_NONE;
            m_fStereoOffset = 0.0f;

            m_fFOV = 49.0f;
            m_v3fUpVector = Vector3.Up;
            m_ProjMatrix = Matrix.Identity;
            m_ViewMatrix = Matrix.Identity;

            // The aspect ratio is read from the viewport at this moment, with near plane 1 and far
            // plane 1000. SetFOV rebuilds the projection with the same values.
            m_ProjMatrix = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(m_fFOV),
                m_World.m_Graphics.GraphicsDevice.Viewport.AspectRatio,
                1.0f, 1000.0f);

            //wp stuff
            m_aWayPoints = new List<CameraWaypoint>();
            m_bIsMoving = false;
            m_fMovingSpeed = 0.0f;
            m_iCurrentWaypoint = 0;
        }

        //this is called by level when it loads in
        public bool Init(ModelBone dummyPosition, ModelBone dummyTarget) //first waypoint stored here
        {
            bool bFOVValid = true;

            //Use this function to add validation, then call AddWayPoint
            m_v3fPosition = dummyPosition.Transform.Translation;
            m_v3fTarget = dummyTarget.Transform.Translation;

            //convert to WP
            bFOVValid = AddWayPoint(dummyPosition, dummyTarget);

            // A new camera whose first waypoint was rejected has none, and Init returns false.
            // Index 0 is the first waypoint ever added, not necessarily the one added by this
            // call.
            if (m_aWayPoints.Count > 0)
            {
                m_LastWayPoint = m_aWayPoints[0];
            }

            // The camera starts stationary at its first waypoint, even though AddWayPoint set the
            // moving flag.
            m_bIsMoving = false;

            //get FOV from the first WP
            if (bFOVValid)
            {
                // If the FOV is invalid, the previous FOV is kept, which is 49 on a new camera.
                m_fFOV = m_aWayPoints[0].m_fFov;
            }

            //camera locations have different FOVs because the models trick the eye reacting to size differences.
            SetFOV(m_fFOV);

            return bFOVValid;
        }

        public void SetSpeed(float fSpeed)
        {
            m_fMovingSpeed = fSpeed;
        }

        //This function converts LevelGeometry's dummies to CameraWaypoints.
        public bool AddWayPoint(ModelBone dummyPosition, ModelBone dummyTarget)
        {
            bool bFOVValid = false;

            //convert to WP
            CameraWaypoint WP;
            WP.m_v3fPosition = dummyPosition.Transform.Translation;
            WP.m_v3fTarget = dummyTarget.Transform.Translation;
            WP.m_bStop = false; //always default as a prerequisite wp
            // If the name has fewer than five '_' parts, this -90 is kept and bFOVValid stays
            // false, so the waypoint is not added.
            WP.m_fFov = -90.0f;

            // For example, "a_b_c_d_45" splits into five parts and gives "45" at index 4.
            string[] adummyNameParts = dummyPosition.Name.Split(new Char[] { '_' }); //the part at index 4 should be the FOV

            if (adummyNameParts.Length > 4)
            {
                string sFov = adummyNameParts[4];
                //String to float
                int iDecimals = (int)Math.Pow(10.0d, (sFov.Length - 1));
                WP.m_fFov = 0.0f;
                foreach (char cDigit in sFov)
                {
                    int iDigit = (int)Char.GetNumericValue(cDigit);
                    WP.m_fFov += (iDecimals * iDigit);
                    iDecimals /= 10;
                }
                // The valid range is exclusive: 0 and 180, which the projection can't take, are
                // both rejected.
                bFOVValid = (WP.m_fFov > 0.0f && WP.m_fFov < 180.0f); //if it made it, it's valid. we're good.
            }

            //are we good?
            if (bFOVValid)
            {
                m_aWayPoints.Add(WP);
                m_bIsMoving = true; //oh, there's some waypoints, we must be moving!
            }

            return bFOVValid;
        }

        //This is called from within this class by movement functions
        public void AddWayPoint(Vector3 v3fPosition, Vector3 v3fTarget, float fFov, bool bStop)
        {
            CameraWaypoint WP;
            WP.m_v3fPosition = v3fPosition;
            WP.m_v3fTarget = v3fTarget;
            // Out-of-range FOVs fall back to the current FOV instead of rejecting the waypoint.
            WP.m_fFov = ((fFov > 0.0f && fFov < 180.0f) ? fFov : m_fFOV); //keep the current FOV if it is not valid
            WP.m_bStop = bStop;

            m_aWayPoints.Add(WP);
            m_bIsMoving = true; //oh, there's some waypoints, we must be moving!
        }

        //Sets the FOV and then recalculates the projection matrix
        public void SetFOV(float fFOV)
        {
            m_fFOV = fFOV;

            m_ProjMatrix = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(m_fFOV),
                m_World.m_Graphics.GraphicsDevice.Viewport.AspectRatio,
                1.0f, 1000.0f);
        }

        public float GetFOV()
        {
            return m_fFOV;
        }

        //pass is a value from ECameraStereo (none/left/right)
        public void SetStereoPass(ECameraStereoPass pass)
        {
            m_eStereoPass = pass;
        }

        public ECameraStereoPass GetStereoPass()
        {
            return m_eStereoPass;
        }

        public void SetStereoOffset(float fOffset)
        {
            m_fStereoOffset = fOffset;
        }

        public float GetStereoOffset()
        {
            return m_fStereoOffset;
        }

        //This is executed once per frame to update the camera instance
        public void Update(float fElapsedSec)
        {
            if (m_bIsMoving)
            {
                //get current and last positions
                Vector3 v3fCurrentPos = m_aWayPoints[m_iCurrentWaypoint].m_v3fPosition;
                Vector3 v3fCurrentTarget = m_aWayPoints[m_iCurrentWaypoint].m_v3fTarget;

                //get deltas
                m_v3fPosition += (v3fCurrentPos - m_LastWayPoint.m_v3fPosition) * fElapsedSec * m_fMovingSpeed;
                m_v3fTarget += (v3fCurrentTarget - m_LastWayPoint.m_v3fTarget) * fElapsedSec * m_fMovingSpeed;

                // Check if we're close to the destination, or a long step has taken us the whole
                // way from the last waypoint or past it.
                if (Vector3.Distance(m_v3fPosition, v3fCurrentPos) < 0.1f ||
                    Vector3.Distance(m_v3fPosition, m_LastWayPoint.m_v3fPosition) >= Vector3.Distance(v3fCurrentPos, m_LastWayPoint.m_v3fPosition))
                {
                    // Snap onto the waypoint, which a long step may have passed.
                    m_v3fPosition = v3fCurrentPos;
                    m_v3fTarget = v3fCurrentTarget;

                    // Update the control point.
                    m_LastWayPoint.m_v3fPosition = m_v3fPosition;
                    m_LastWayPoint.m_v3fTarget = m_v3fTarget;

                    // Check if we're full circle.
                    if (m_aWayPoints.Count == 1)
                    {
                        m_bIsMoving = false;
                    }
                    else
                    {
                        // See if we're at the end of the list.
                        if (m_iCurrentWaypoint == (m_aWayPoints.Count - 1))
                        {
                            m_bIsMoving = false;
                        }
                        else
                        {
                            // Advance current waypoint forward by one, taking into account list bounds.
                            m_iCurrentWaypoint = (m_aWayPoints.Count + m_iCurrentWaypoint + 1) % m_aWayPoints.Count;
                        }
                    }
                }
            }
            // Rebuilt every frame even when stationary, so SetPosition and SetUpVector take effect
            // on the next Update.
            m_ViewMatrix = Matrix.CreateLookAt(m_v3fPosition, m_v3fTarget, m_v3fUpVector);
        }

        //This function returns the view matrix to the draw thread, and calculates stereo offset if needed
        public Matrix GetViewMatrix()
        {
            Matrix ViewMat = Matrix.Identity;

            switch (m_eStereoPass)
            {
                case ECameraStereoPass.STEREO_PASS_LEFT:
                    // The stored offset is absolute. The left eye shifts along the negative right
                    // axis and the right eye along the positive one.
                    ViewMat = GetViewMatrixStereo(-m_fStereoOffset); //left offset is negative any of the other views
                    break;

                case ECameraStereoPass.STEREO_PASS_RIGHT:
                    ViewMat = GetViewMatrixStereo(m_fStereoOffset);
                    break;

                case ECameraStereoPass.STEREO_PASS_NONE:
                default:
                    ViewMat = m_ViewMatrix;
                    break;
            }

            return ViewMat;
        }

        public void SetPosition(Vector3 v3fPosition)
        {
            m_v3fPosition = v3fPosition;
        }

        //returns the position that is being targeted, and makes offsets for stereo if needed
        public Vector3 GetPosition()
        {
            // Applies the same eye shift as GetViewMatrixStereo, but does not check
            // IsStereoEnabled.
            Vector3 v3Ret = Vector3.Zero;                         //the position I'm returning
            Vector3 v3Vec = m_v3fTarget - m_v3fPosition;          //the vector from our position to the target of our gaze
            Vector3 v3Right = Vector3.Cross(m_v3fUpVector, v3Vec);//the orthagonal vector on our horizontal
            // If the target equals the position, or the gaze is parallel to the up vector, the
            // cross product is zero and normalizing it yields NaN.
            v3Right.Normalize();                                  //we'll see why later

            switch (m_eStereoPass)
            {
                case ECameraStereoPass.STEREO_PASS_LEFT:
                    v3Ret = m_v3fPosition + (v3Right * -m_fStereoOffset); //I want to go on my horizontal
                    break;

                case ECameraStereoPass.STEREO_PASS_RIGHT:
                    v3Ret = m_v3fPosition + (v3Right * m_fStereoOffset);
                    break;

                case ECameraStereoPass.STEREO_PASS_NONE:
                default:
                    v3Ret = m_v3fPosition;
                    break;
            }

            return v3Ret;
        }

        //This function calculates the offset's view matrix for the left or right stereo coordinates
        private Matrix GetViewMatrixStereo(float fOffset)
        {
            Matrix StereoMatrix = Matrix.Identity;

            //use stereo offset calculations if stereo is enabled
            if (m_World.IsStereoEnabled())
            {
                Vector3 v3Vec = m_v3fTarget - m_v3fPosition;                //the vector from our position to the target of our gaze
                Vector3 v3Right = Vector3.Cross(m_v3fUpVector, v3Vec);      //the orthagonal vector on our horizontal            
                v3Right.Normalize();                                        //without normal, it skews the image!

                Vector3 v3Pos = m_v3fPosition + (v3Right * fOffset);        //I want to go on my horizontal

                // Both eyes keep the same target, so their views converge on it.
                StereoMatrix = Matrix.CreateLookAt(v3Pos, m_v3fTarget, m_v3fUpVector);
            }
            //just do the normal calculations
            else
            {
                StereoMatrix = m_ViewMatrix;
            }

            return StereoMatrix;
        }

        //Sets the up vector for camera roll.
        public void SetUpVector(Vector3 v3fUpVector)
        {
            // The up vector feeds both CreateLookAt and the stereo right axis.
            m_v3fUpVector = v3fUpVector;
        }

        public Vector3 GetUpVector()
        {
            return m_v3fUpVector;
        }
    } //end of camera
} //end of namespace
