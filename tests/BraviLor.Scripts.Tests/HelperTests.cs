/*
 * Unit tests for the extension and helper methods in BraviLor.Scripts.Utilities, with no server
 * involved. They cover URL classification, byte-size and monospace text formatting, vector fitting
 * and rotation, pivot and angle maths, deep cloning and tree walking. The vector code runs on the
 * UnityEngine stub's arithmetic. Some tests set static state such as Screen size and the current
 * culture, which the assembly-wide non-parallel setting keeps from interfering with other tests.
 */
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;
using BraviLor.Scripts.Models;
using BraviLor.Scripts.Utilities;
using UnityEngine;
using Xunit;

namespace BraviLor.Scripts.Tests
{
    public class HelperTests
    {
        [Fact]
        public void Urls_AreClassifiedByExtensionAndScheme()
        {
            // The extension check ignores case, since ".JPG" still counts as an image.
            Assert.True("https://example.com/photos/Front.JPG".IsImage());
            Assert.False("brochure.pdf".IsImage());
            Assert.True("tour.mp4".IsMovie());
            Assert.True("brochure.pdf".IsPdf());
            Assert.True("https://example.com/area".IsWebSite());
            // An http or https URL counts as a web site even with no path, but not when it points
            // at a PDF, and not when it has no scheme.
            Assert.True("https://example.com".IsWebSite());
            Assert.True("http://example.com/area.html".IsWebSite());
            Assert.False("https://example.com/brochure.pdf".IsWebSite());
            Assert.False("example.com/area".IsWebSite());
        }

        [Fact]
        public void Strings_FormatBytesAndMonospaceDigits()
        {
            // Fixes the decimal separator to "." so the formatted sizes below compare as written.
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;

            // Precision grows with the unit: 1536 bytes is 1.5 KB shown as "2KB", 1572864 is 1.5
            // MB shown as "1.5MB", and 2 GiB is shown with two decimals.
            Assert.Equal("512B", 512L.BytesToString());
            Assert.Equal("2KB", 1536L.BytesToString());
            Assert.Equal("1.5MB", 1572864L.BytesToString());
            Assert.Equal("2.00GB", (2L * 1024 * 1024 * 1024).BytesToString());
            // Each run of digits is wrapped in its own mspace tag, while letters and the dot stay
            // untouched.
            Assert.Equal("v<mspace=0.6>12</mspace>.<mspace=0.6>3</mspace>", "v12.3".MonospaceNumbers(0.6f));
        }

        [Fact]
        public void Vectors_AreResizedClampedAndTurned()
        {
            // 1920x1080 reduces by their common divisor 120 to 16:9.
            Assert.Equal(new Vector2(16, 9), new Vector2(1920, 1080).AspectRatio());
            Assert.Equal(new Vector2(0, 10), new Vector2(-5, 20).Clamp(new Vector2(0, 0), new Vector2(10, 10)));
            Assert.Equal(new Vector2(-100, 550), new Vector2(-150, 600).ClampPosition(new Vector2(100, 50), new Vector2(200, 200), new Vector2(800, 600)));
            // Worked numbers: the larger side is brought into [10, 100] keeping the aspect, so
            // 200x100 halves to 100x50 and 2x1 grows five times to 10x5.
            Assert.Equal(new Vector2(100, 50), new Vector2(200, 100).Fit(10, 100));
            Assert.Equal(new Vector2(10, 5), new Vector2(2, 1).Fit(10, 100));
            // FitX scales so the width lands in range (300 to 150, factor 0.5, height 60 to 30),
            // and FitY does the same on the height.
            Assert.Equal(new Vector2(150, 30), new Vector2(300, 60).FitX(0, 150));
            Assert.Equal(new Vector2(30, 150), new Vector2(60, 300).FitY(0, 150));
            // Each component rounds on its own: 1.4 to 1 and 2.6 to 3.
            Assert.Equal(new Vector2(1, 3), new Vector2(1.4f, 2.6f).RoundToInt());
            Assert.Equal(new Vector2(4, 2), VectorUtility.Inertia(new Vector2(4, 2), 2));
            // Rotating by 90 degrees turns (1,0) to (0,1), counter-clockwise; the trigonometry is
            // inexact, hence AssertNear.
            AssertNear(new Vector2(0, 1), new Vector2(1, 0).Rotate(90));
            AssertNear(new Vector2(0, 1), 90f.DegreeToPolarCoords());

            // Each component is drawn between the matching components of the two corners.
            var random = VectorUtility.Random(new Vector2(0, 10), new Vector2(1, 20));
            Assert.InRange(random.x, 0, 1);
            Assert.InRange(random.y, 10, 20);

            // ScreenSize reads the stub's settable Screen values.
            Screen.width = 800;
            Screen.height = 600;
            Assert.Equal(new Vector2(800, 600), VectorUtility.ScreenSize);
        }

        [Fact]
        public void Angles_AndPivots_KeepTheirPlace()
        {
            // The quaternion is a 90 degree turn about z, and the x scale of 2 makes the pivot
            // offset unequal on the two axes.
            var rectTransform = new RectTransform
            {
                pivot = new Vector2(0.5f, 0.5f),
                rect = new Rect { size = new Vector2(200, 100) },
                localScale = new Vector3(2, 1, 1),
                rotation = new Quaternion(0, 0, 0.70710677f, 0.70710677f),
                localPosition = new Vector3(10, 20, 0)
            };
            var corner = Corner(rectTransform);
            rectTransform.SetPivot(new Vector2(0, 1));
            Assert.Equal(new Vector2(0, 1), rectTransform.pivot);
            // Worked numbers: before the call, offset = (0.5,0.5)*(200,100)*(2,1) = (200,50),
            // turned to (-50,200), so the corner is (10,20)-(-50,200) = (60,-180); after the call
            // the offset is (0,100), turned to (-100,0), so localPosition must become (-40,-180)
            // to keep that corner.
            AssertNear(corner, Corner(rectTransform));

            // The result is the equivalent of the receiver angle nearest the target: 10 becomes
            // 370, which lies 20 degrees from 350, and 350 becomes -10, which lies 20 degrees from
            // 10.
            Assert.Equal(370f, 10f.ClosestDestinationDegrees(350f));
            Assert.Equal(-10f, 350f.ClosestDestinationDegrees(10f));
            Assert.Equal(90f, 90f.ClosestDestinationDegrees(0f));

            // Angles snap to the nearest multiple of 90, and ties go downward: 45 gives 0 and -45
            // gives -90.
            var snapped = new Dictionary<float, float> { [44] = 0, [46] = 90, [45] = 0, [-30] = 0, [-45] = -90, [-60] = -90 };
            foreach (var (angle, expected) in snapped)
            {
                Assert.Equal(expected, angle.SnapAngle());
            }
        }

        [Fact]
        public void Utils_CloneDeeplyAndWalkParentsBeforeChildren()
        {
            var info = new DevelopmentInfo { Id = 7, RegistrationKey = "key", LockStatus = true };
            // The clone is a new instance whose serialized form matches the original's.
            var clone = Utils.DeepClone(info);
            Assert.NotSame(info, clone);
            Assert.Equal(JsonConvert.SerializeObject(info), JsonConvert.SerializeObject(clone));

            var leaf = new NavigationItem();
            var branch = new NavigationItem { SubNodes = new List<NavigationItem> { leaf } };
            var sibling = new NavigationItem { SubNodes = new List<NavigationItem>() };
            var root = new NavigationItem { SubNodes = new List<NavigationItem> { branch, sibling } };
            // AllItems walks depth first with each parent before its children, so leaf comes
            // before sibling; leaf's null SubNodes is accepted.
            Assert.Equal(new[] { root, branch, leaf, sibling }, root.AllItems());
        }

        /// <summary>
        /// Where the rect's bottom-left corner stands in its parent.
        /// </summary>
        private static Vector2 Corner(RectTransform rectTransform)
        {
            var offset = rectTransform.pivot;
            offset.Scale(rectTransform.rect.size);
            // localScale converts implicitly to Vector2 here, so its z is dropped.
            offset.Scale(rectTransform.localScale);
            return rectTransform.localPosition - rectTransform.rotation * offset;
        }

        private static void AssertNear(Vector2 expected, Vector2 actual)
        {
            // Compares to three decimal places to absorb float error from the trigonometry.
            Assert.Equal(expected.x, actual.x, 3);
            Assert.Equal(expected.y, actual.y, 3);
        }
    }
}
