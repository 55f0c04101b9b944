/*
 * Projector slide loader that keeps the shared SlideLoader behaviour unchanged.
 */
using UnityEngine;

namespace Assets.Proektor
{
 public class SlideLoaderProektor : Assets.common.SlideLoader
 {
 }
}
