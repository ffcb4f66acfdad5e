/*
 * Exercises cameras, moving scene objects, entity rotation and the binding of scene cameras,
 * mostly by building small models whose named dummies stand for camera positions, targets and
 * waypoints. TempFolder writes each model with `WriteX` and loads it back with `LoadModel` through
 * the fixture's Game. LevelFixture supplies the Game and World, either empty (`initLevel: false`),
 * with a level loaded, or over a folder from which `SetScene` reads. Both are disposed by their
 * `using` blocks, so each test starts from fresh state.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace TalbeNor.Tests
{
    /// <summary>
    /// Camera, SceneObject, Entity and World.
    /// </summary>
    public class SceneTests
    {
        /// <summary>
        /// Camera dummies are named `c_&lt;camera&gt;_pos_&lt;index&gt;_&lt;fov&gt;`, so splitting
        /// "c_a_pos_00_60" on underscores gives c, a, pos, 00, 60, and the fifth part sets a 60
        /// degree FOV.
        /// </summary>
        [Fact]
        public void TheFieldOfViewComesFromTheFifthPartOfTheDummyName()
        {
            using (TempFolder folder = new TempFolder())
            using (LevelFixture f = new LevelFixture(initLevel: false))
            {
                // All the position dummies share one target, so only the FOV suffix decides
                // whether each is accepted.
                folder.WriteX("Cams", ("c_a_pos_00_60", Vector3.Zero), ("c_a_tar_00", -Vector3.UnitZ),
                    ("c_a_pos_01_179", Vector3.UnitX), ("c_a_pos_01_180", Vector3.UnitX), ("c_a_pos_01_0", Vector3.UnitX),
                    ("c_a_pos_01", Vector3.UnitX));
                Model model = folder.LoadModel(f.Game, "Cams");
                // `Single` throws unless exactly one bone has that name, so a mistyped dummy name
                // fails the test here.
                ModelBone Bone(string sName) => model.Bones.Single(b => b.Name == sName);
                ModelBone target = Bone("c_a_tar_00");

                Camera camera = new Camera(f.World, "a");
                Assert.True(camera.Init(Bone("c_a_pos_00_60"), target));
                Assert.Equal(60, camera.GetFOV());
                // The expected projection uses a 1280 / 720 aspect, a near plane of 1 and a far
                // plane of 1000.
                LevelFixture.Near(Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(60), 1280.0f / 720.0f, 1, 1000), camera.m_ProjMatrix);

                // Only 0 < FOV < 180 is valid; a name with no fifth part has none.
                Assert.True(camera.AddWayPoint(Bone("c_a_pos_01_179"), target));
                // 180 sits on the excluded upper bound, so it is rejected while 179 passes.
                Assert.False(camera.AddWayPoint(Bone("c_a_pos_01_180"), target));
                Assert.False(camera.AddWayPoint(Bone("c_a_pos_01_0"), target));
                Assert.False(camera.AddWayPoint(Bone("c_a_pos_01"), target));

                // A new camera whose first waypoint is rejected fails to init, on the default FOV.
                Camera rejected = new Camera(f.World, "b");
                Assert.False(rejected.Init(Bone("c_a_pos_01_0"), target));
                // After the rejected first waypoint the camera reports 49, the FOV it started
                // with.
                Assert.Equal(49, rejected.GetFOV());
            }
        }

        [Fact]
        public void ACameraTravelsItsWaypointsAndStopsAtTheLast()
        {
            using (TempFolder folder = new TempFolder())
            using (LevelFixture f = new LevelFixture(initLevel: false))
            {
                // The legs a to b (10 units along -Z) and b to c (10 units along +X) have equal
                // length, so both take the same time at speed 1.
                Vector3 a = Vector3.Zero, b = new Vector3(0, 0, -10), c = new Vector3(10, 0, -10);
                // Every target lies 100 units ahead of its position along -Z, so the view
                // direction stays the same from waypoint to waypoint.
                Vector3 lookAhead = new Vector3(0, 0, -100);
                folder.WriteX("Path", ("c_m_pos_00_45", a), ("c_m_tar_00", a + lookAhead), ("c_m_pos_01_45", b),
                    ("c_m_tar_01", b + lookAhead), ("c_m_pos_02_45", c), ("c_m_tar_02", c + lookAhead));
                Model model = folder.LoadModel(f.Game, "Path");
                ModelBone Bone(string sName) => model.Bones.Single(bone => bone.Name == sName);

                // Each call builds an independent camera with the same two legs, so the second run
                // below does not inherit the first one's progress.
                Camera MakeCamera()
                {
                    Camera made = new Camera(f.World, "m");
                    made.Init(Bone("c_m_pos_00_45"), Bone("c_m_tar_00"));
                    made.AddWayPoint(Bone("c_m_pos_01_45"), Bone("c_m_tar_01"));
                    made.AddWayPoint(Bone("c_m_pos_02_45"), Bone("c_m_tar_02"));
                    made.SetSpeed(1);
                    return made;
                }

                Camera camera = MakeCamera();

                // Each leg takes 1 / speed seconds: two updates of 0.5 s.
                for (int i = 0; i < 3; i++)
                    camera.Update(0.5f);
                LevelFixture.Near(b, camera.GetPosition());
                for (int i = 0; i < 2; i++)
                    camera.Update(0.5f);
                LevelFixture.Near(c, camera.GetPosition());
                // These five extra updates, 2.5 s past the last waypoint, check that the camera
                // stays on c rather than going on or looping back.
                for (int i = 0; i < 5; i++)
                    camera.Update(0.5f);
                LevelFixture.Near(c, camera.GetPosition());
                LevelFixture.Near(c + lookAhead, camera.m_v3fTarget);
                // The view matrix is a look-at from position to target with `Vector3.Up`.
                LevelFixture.Near(Matrix.CreateLookAt(c, c + lookAhead, Vector3.Up), camera.GetViewMatrix());

                // Steps of 0.3 of a leg pass each waypoint by 0.2 of it: the camera still stops
                // on the last one.
                Camera longSteps = MakeCamera();
                // 20 updates of 0.3 s make 6 s against 2 s of legs.
                for (int i = 0; i < 20; i++)
                    longSteps.Update(0.3f);
                LevelFixture.Near(c, longSteps.GetPosition());
                LevelFixture.Near(c + lookAhead, longSteps.m_v3fTarget);
            }
        }

        [Fact]
        public void StereoPassesShiftTheEyeSidewaysAlongTheHorizontal()
        {
            // The target is below and to the side of the eye, so the view direction is neither
            // horizontal nor along an axis.
            Vector3 position = new Vector3(0, 10, 20), target = new Vector3(5, 0, 0);
            // A local dot product, used to check that the eye separation is perpendicular to a
            // direction.
            float Dot(Vector3 u, Vector3 v) => u.X * v.X + u.Y * v.Y + u.Z * v.Z;
            // A stereo offset of 2 is set before the single zero-length update, and the same
            // construction is reused for the world without stereo.
            Camera MakeCamera(World world)
            {
                Camera camera = new Camera(world, "eye");
                camera.SetPosition(position);
                camera.m_v3fTarget = target;
                camera.SetStereoOffset(2);
                camera.Update(0);
                return camera;
            }

            using (LevelFixture f = new LevelFixture(initLevel: false))
            {
                Camera camera = MakeCamera(f.World);
                // Each call leaves the camera in the pass it asked for, so the later view-matrix
                // check sets its pass again.
                Vector3 Eye(ECameraStereoPass pass)
                {
                    camera.SetStereoPass(pass);
                    return camera.GetPosition();
                }
                Vector3 left = Eye(ECameraStereoPass.STEREO_PASS_LEFT);
                Vector3 right = Eye(ECameraStereoPass.STEREO_PASS_RIGHT);
                Assert.Equal(position, Eye(ECameraStereoPass.STEREO_PASS_NONE));
                LevelFixture.Near(position, (left + right) / 2);
                // Two eyes each shifted by the offset of 2 on opposite sides lie 4 apart; the last
                // argument compares to 3 decimal places.
                Assert.Equal(4, Vector3.Distance(left, right), 3);
                // A zero dot product with the view direction and with Up means the eyes are
                // shifted only sideways and horizontally.
                Assert.Equal(0, Dot(right - left, target - position), 3);
                Assert.Equal(0, Dot(right - left, Vector3.Up), 3);

                camera.SetStereoPass(ECameraStereoPass.STEREO_PASS_LEFT);
                // In the left pass only the eye moves: the target and Up vector match the plain
                // view.
                LevelFixture.Near(Matrix.CreateLookAt(left, target, Vector3.Up), camera.GetViewMatrix());
            }

            // A world built without stereo keeps the plain view in every pass.
            using (LevelFixture f = new LevelFixture(stereo: false, initLevel: false))
            {
                Camera camera = MakeCamera(f.World);
                camera.SetStereoPass(ECameraStereoPass.STEREO_PASS_LEFT);
                LevelFixture.Near(Matrix.CreateLookAt(position, target, Vector3.Up), camera.GetViewMatrix());
            }
        }

        [Fact]
        public void AFlyerLoopsThroughItsWaypointsFacingTheNextOne()
        {
            using (LevelFixture f = new LevelFixture())
            {
                // The loaded level contains a flyer named "flyer0" that starts at the corner (-50,
                // 40, -50) of a square of side 100 at height 40.
                SceneObject flyer = f.World.GetDynamicSceneObject("flyer0");
                LevelFixture.Near(new Vector3(-50, 40, -50), flyer.m_v3fPosition);
                f.World.Update(0.5f);
                // The heading is in degrees: moving along +X shows as 180, and the legs below give
                // +Z as 90, -X as 0 and -Z as 270.
                Assert.Equal(180, flyer.m_v3fRotation.Y, 3);

                // Every leg takes 1 / 0.1 = 10 s whatever its length: 20 updates of 0.5 s.
                (Vector3 At, float Heading)[] aLegs =
                {
                    (new Vector3(50, 40, -50), 90), (new Vector3(50, 40, 50), 0),
                    (new Vector3(-50, 40, 50), 270), (new Vector3(-50, 40, -50), 180),
                };
                // The fourth leg returns to the start with heading 180 again, so the route loops
                // instead of stopping.
                foreach ((Vector3 At, float Heading) leg in aLegs)
                {
                    for (int i = 0; i < 20; i++)
                        f.World.Update(0.5f);
                    LevelFixture.Near(leg.At, flyer.m_v3fPosition);
                    Assert.Equal(leg.Heading, flyer.m_v3fRotation.Y, 3);
                }

                SceneObject ghost = f.World.AddDynamicSceneObject("ghost", "Models\\Fiji\\Fiji_flyer", Vector3.Zero);
                // An object that has no waypoint dummies of its own in the current scene gets no
                // route, and the call returns false.
                Assert.False(ghost.LoadRouteFromScene(f.World.GetScene()));

                // A shorter route read on the way, beside another object's whose name starts
                // with this one's, is one point: long steps take the flyer there and it stops.
                using (TempFolder folder = new TempFolder())
                {
                    folder.WriteX("Route", ("wp_flyer0_00", new Vector3(0, 40, 0)), ("wp_flyer01_00", new Vector3(9, 9, 9)));
                    SceneObject route = new SceneObject();
                    route.Init(f.World, "Route", folder.LoadModel(f.Game, "Route"));
                    // One world update before the route is loaded leaves the flyer part way along
                    // its current leg.
                    f.World.Update(0.5f);
                    Assert.True(flyer.LoadRouteFromScene(route));
                    // 60 updates of 0.3 s make 18 s, far more than any leg, so the flyer would
                    // have moved on if a one-point route looped.
                    for (int i = 0; i < 60; i++)
                        f.World.Update(0.3f);
                    LevelFixture.Near(new Vector3(0, 40, 0), flyer.m_v3fPosition);
                }

                // A light's long steps pass its waypoint too, and it turns back there.
                Light light = new Light();
                light.Init(f.World, "lamp", Vector3.Zero, 100);
                // The light starts at the origin, so at speed 1 its single leg of 10 units takes 1
                // s.
                light.AddWayPoint(new Vector3(10, 0, 0));
                light.SetSpeed(1);
                // Five updates of 0.3 s make 1.5 s against that 1 s leg, and the light is still
                // found on its waypoint.
                for (int i = 0; i < 5; i++)
                    light.Update(0.3f);
                LevelFixture.Near(new Vector3(10, 0, 0), light.m_v3fPosition);
            }
        }

        [Fact]
        public void RotationsWrapByOnePeriod()
        {
            Entity entity = new Entity();
            // Each component is wrapped by 360: -30 becomes 330, 370 becomes 10, and 90 stays.
            entity.SetRotation(new Vector3(-30, 370, 90));
            Assert.Equal(new Vector3(330, 10, 90), entity.GetRotation());
            // Addition wraps the same way: 330 + 40 = 370 gives 10, and 10 - 40 = -30 gives 330;
            // the comparison is exact.
            entity.AddRotation(new Vector3(40, -40, 0));
            Assert.Equal(new Vector3(10, 330, 90), entity.GetRotation());
        }

        [Fact]
        public void SceneCamerasAreBoundFromPositionAndTargetPairs()
        {
            using (LevelFixture f = new LevelFixture())
            {
                // The level provides cameras named "default" and "finish", and "default" is the
                // one made active.
                Camera defaultCamera = f.World.GetCameraByName("default");
                Camera finish = f.World.GetCameraByName("finish");
                Assert.Same(defaultCamera, f.World.GetActiveCamera());
                Assert.Equal(new Vector3(0, 150, 40), defaultCamera.GetPosition());
                Assert.Equal(Vector3.Zero, defaultCamera.m_v3fTarget);
                Assert.Equal(45, defaultCamera.GetFOV());
                Assert.Equal(new Vector3(0, 40, 80), finish.GetPosition());
                Assert.Equal(new Vector3(0, 10, 0), finish.m_v3fTarget);
            }

            // "default" is active though "a" comes first by name; a's later pair is a waypoint.
            using (TempFolder folder = new TempFolder())
            {
                // The dummies are written out of order, and camera a's index-01 pair (position z
                // 13, target z 10) becomes its waypoint.
                folder.WriteX("Scene", ("c_default_pos_00_30", Vector3.Zero), ("c_default_tar_00", -Vector3.UnitZ),
                    ("c_a_pos_00_45", new Vector3(1, 2, 3)), ("c_a_pos_01_45", new Vector3(1, 2, 13)),
                    ("c_a_tar_00", Vector3.Zero), ("c_a_tar_01", new Vector3(0, 0, 10)));
                using (LevelFixture f = new LevelFixture(folder.Path, false, false))
                {
                    // A non-null result from `SetScene` marks a scene that loaded.
                    Assert.NotNull(f.World.SetScene("Scene", "Scene"));
                    Assert.Same(f.World.GetCameraByName("default"), f.World.GetActiveCamera());
                    // The active camera takes its FOV of 30 from the suffix of
                    // "c_default_pos_00_30".
                    Assert.Equal(30, f.World.GetActiveCamera().GetFOV());

                    Camera a = f.World.GetCameraByName("a");
                    f.World.SetActiveCamera(a);
                    a.SetSpeed(1);
                    // 20 world updates of 0.1 s make 2 s, twice a's 1 s leg at speed 1, and move a
                    // after it has been made active.
                    for (int i = 0; i < 20; i++)
                        f.World.Update(0.1f);
                    LevelFixture.Near(new Vector3(1, 2, 13), a.GetPosition());
                    LevelFixture.Near(new Vector3(0, 0, 10), a.m_v3fTarget);
                }
            }

            // A scene whose only camera has no FOV binds none and fails to load.
            using (TempFolder folder = new TempFolder())
            {
                // "c_a_pos_00" has no fifth part, so as in the first test its camera has no FOV
                // and is rejected.
                folder.WriteX("Bare", ("c_a_pos_00", Vector3.UnitY), ("c_a_tar_00", Vector3.Zero));
                using (LevelFixture f = new LevelFixture(folder.Path, false, false))
                {
                    Assert.Null(f.World.SetScene("Bare", "Bare"));
                }
            }
        }
    }
}
