/*
 * Checks the always-alive carrier object. Reading ImmortalObject.Instance creates a hidden object
 * named "GgxImmortalObject". Adding the component by hand raises an exception that EngineLoop
 * records. After a scene load, only the hidden one survives.
 */
using brameren.Ggx;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests.Engine
{
    public class ImmortalObjectTests
    {
        [Fact]
        public void StaticConstructorMakesTheHiddenCarrierAndAwakeRefusesASecondCopy()
        {
            ImmortalObject first = ImmortalObject.Instance;

            Assert.True(first != null);
            Assert.Equal("GgxImmortalObject", first.gameObject.name);
            // Masks the flags so only the HideInHierarchy bit is compared.
            Assert.Equal(HideFlags.HideInHierarchy, first.gameObject.hideFlags & HideFlags.HideInHierarchy);

            // The exception count taken before adding the copy gives the index where the new
            // exception should appear.
            int errors = EngineLoop.Exceptions.Count;
            var byHand = new GameObject("byHand");
            byHand.AddComponent<ImmortalObject>();
            Assert.Equal(errors + 1, EngineLoop.Exceptions.Count);
            Assert.Contains("Should not be attach", EngineLoop.Exceptions[errors].Message);

            // DontDestroyOnLoad keeps it across a scene change; the object made by hand goes.
            SceneManager.LoadScene("M4_Title");
            // Two frames are pumped so the scene change has taken effect before the objects are
            // checked.
            EngineLoop.RunFrames(2);
            Assert.True(first != null);
            Assert.True(byHand == null);
        }
    }
}
