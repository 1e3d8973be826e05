/*
 * Builds small one-page PDFs in memory, reads the 3D artwork of each page annotation through
 * Artwork3D.TryCreate, and checks the parsed values against the dictionaries written in. Every
 * test goes through Read, which fixes objects 1 to 3 as the catalog, page tree and page. The extra
 * objects passed in are therefore numbers 4, 5, 6 and onward in the order given, and the
 * references inside each annotation string follow that numbering. The cases cover 3D and RichMedia
 * annotations, how the default view is chosen, the settings of a view, and the defaults used when
 * entries are missing or unusable.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UglyToad.PdfPig.Artwork;
using UglyToad.PdfPig.Core;
using UglyToad.PdfPig.Tokens;
using Xunit;

namespace UglyToad.PdfPig.Tests
{
    public class Artwork3DTests
    {
        private const string TwelveNumbers = "[1 0 0 0 1 0 0 0 1 5 6 7]";

        /// <summary>
        /// Reads the artwork of each annotation of a one-page file, null where there is none. The
        /// objects are numbered from 4.
        /// </summary>
        private static List<Artwork3D> Read(string annotations, params object[] objects)
        {
            var document = PdfDocument.Open(TestPdf.Create("/Root 1 0 R", new object[]
            {
                "<< /Type /Catalog /Pages 2 0 R >>", "<< /Type /Pages /Kids [3 0 R] >>", $"<< /Type /Page /Annots [{annotations}] >>"
            }.Concat(objects).ToArray()));
            var structure = document.Structure;
            // A failed TryCreate gives null rather than dropping the entry, so list indexes match
            // the order of the annotations string.
            return document.GetPage(1).GetAnnotations()
                .Select(x => Artwork3D.TryCreate(x, structure.TokenScanner, structure.FilterProvider, out var artwork) ? artwork : null)
                .ToList();
        }

        [Fact]
        public void ReadsThe3DArtworkOfA3DAnnotation()
        {
            // The data is stored compressed: EncodedLength is expected to be the compressed
            // length, while GetData gives the decoded bytes.
            var data = TestPdf.Flate("U3D\0model");
            // Object 4 is the 3D stream, 5 is the script stream named by /OnInstantiate, 6 is an
            // indirect view, and 7 is a dictionary whose /3DD leads on to stream 4.
            var artworks = Read(
                "<< /Subtype /3D /3DD 4 0 R /3DA << /A /PO /D /PC /AIS /I /DIS /L /TB false /NP true /Style /Windowed /Transparent true >> "
                + "/3DB [1 2 3 4] /3DI false /3DV (Back) >> << /Subtype /Text >> << /Subtype /3D /3DD 7 0 R >>",
                TestPdf.Stream("/Type /3D /Subtype /U3D /Filter /FlateDecode /VA [<< /XN (Front) >> 6 0 R] /DV 0 /ColorSpace /DeviceRGB "
                    + "/AN << /Subtype /Linear /PC 2 /TM 0.5 >> /OnInstantiate 5 0 R", data),
                TestPdf.Stream("", Encoding.ASCII.GetBytes("run();")),
                "<< /XN (Back) >>",
                "<< /3DD 4 0 R >>");

            var artwork = artworks[0];
            Assert.Equal(Artwork3DSource.Annotation3D, artwork.Source);
            Assert.Equal(Artwork3DFormat.U3D, artwork.Format);
            Assert.Equal("U3D", artwork.FormatName);
            // FileName stays null for a 3D annotation, which has no file specification.
            Assert.Null(artwork.FileName);
            Assert.Null(artwork.InstanceKey);
            Assert.Equal(new IndirectReference(4, 0), artwork.StreamReference);
            Assert.True(artwork.StreamDictionary.ContainsKey(NameToken.Create("VA")));
            Assert.Equal(data.Length, artwork.EncodedLength);
            Assert.Equal("U3D\0model", Encoding.ASCII.GetString(artwork.GetData().Span));
            Assert.True(artwork.HasScript);
            Assert.Equal("run();", Encoding.ASCII.GetString(artwork.GetScript().Span));
            // /VA mixes an inline view and a reference, and both are resolved in order.
            Assert.Equal(new[] { "Front", "Back" }, artwork.Views.Select(x => x.ExternalName));
            // The string (Back) selects the view from 6 0 R, so DefaultView shares its dictionary
            // with Views[1].
            Assert.Same(artwork.Views[1].ViewDictionary, artwork.DefaultView.ViewDictionary);
            Assert.Equal(NameToken.Create("DeviceRGB"), artwork.ColorSpace);
            Assert.Null(artwork.Units);

            var activation = artwork.Activation;
            // /A /PO and /AIS /I map to PageOpen and Instantiated; /D /PC and /DIS /L map to
            // PageClose and Live.
            Assert.Equal((Artwork3DActivationMode.PageOpen, Artwork3DInstanceState.Instantiated), (activation.Mode, activation.ActivationState));
            Assert.Equal((Artwork3DDeactivationMode.PageClose, Artwork3DInstanceState.Live), (activation.DeactivationMode, activation.DeactivationState));
            Assert.Equal((false, true, Artwork3DPresentationStyle.Windowed, true), (activation.ShowToolbar, activation.ShowNavigationPanel, activation.Style, activation.Transparent));

            // /3DB [1 2 3 4] is read as left, bottom, right and top.
            Assert.Equal((1d, 2d, 3d, 4d), (artwork.ViewBox.Value.Left, artwork.ViewBox.Value.Bottom, artwork.ViewBox.Value.Right, artwork.ViewBox.Value.Top));
            // /3DI false makes IsInteractive false.
            Assert.False(artwork.IsInteractive);
            // /PC gives the PlayCount and /TM the TimeMultiplier.
            Assert.Equal((Artwork3DAnimationType.Linear, 2, 0.5), (artwork.AnimationStyle.Type, artwork.AnimationStyle.PlayCount, artwork.AnimationStyle.TimeMultiplier));

            // The /Text annotation yields no artwork.
            Assert.Null(artworks[1]);
            // /3DD 7 0 R points to a dictionary rather than a stream. So 7 0 R becomes the
            // InstanceKey, the stream is reached through that dictionary's /3DD at 4 0 R, and the
            // default view is the first one, Front.
            Assert.Equal(new IndirectReference(7, 0), artworks[2].InstanceKey);
            Assert.Equal(new IndirectReference(4, 0), artworks[2].StreamReference);
            Assert.Equal("Front", artworks[2].DefaultView.ExternalName);
        }

        [Fact]
        public void ReadsThe3DArtworkOfARichMediaAnnotation()
        {
            // Object 4 is the file specification that /Asset points to, and 5 is its embedded file
            // stream. The /Video configuration is passed over in favour of the /3D one.
            var artwork = Read(
                "<< /Subtype /RichMedia /RichMediaContent << /Configurations [<< /Subtype /Video >> << /Subtype /3D /Instances [<< /Asset 4 0 R >>] >>] "
                + "/Views [<< /XN (One) >> << /XN (Two) >>] >> /RichMediaSettings << /Activation << /Condition /PV /View 1 "
                + "/Animation << /Subtype /Oscillating /PlayCount 3 /Speed 2 >> /Presentation << /Style /Windowed /Toolbar false /NavigationPane true >> >> "
                + "/Deactivation << /Condition /PI >> >> >>",
                "<< /Type /Filespec /F (model.u3d) /UF (model.u3d) /EF << /F 5 0 R >> >>",
                TestPdf.Stream("/Type /EmbeddedFile", Encoding.ASCII.GetBytes("data"))).Single();

            Assert.Equal(Artwork3DSource.RichMedia, artwork.Source);
            Assert.Equal(Artwork3DFormat.U3D, artwork.Format);
            Assert.Equal("model.u3d", artwork.FileName);
            // StreamReference is the embedded file stream reached through /EF /F, not the file
            // specification at 4 0 R.
            Assert.Equal(new IndirectReference(5, 0), artwork.StreamReference);
            Assert.Equal("data", Encoding.ASCII.GetString(artwork.GetData().Span));
            // /View 1 is a zero-based index into /Views, so the default view is "Two".
            Assert.Equal("Two", artwork.DefaultView.ExternalName);
            // No interactivity entry is given, and the artwork counts as interactive.
            Assert.True(artwork.IsInteractive);
            Assert.False(artwork.HasScript);
            // /Condition /PV and /PI map to PageVisible and PageInvisible.
            Assert.Equal((Artwork3DActivationMode.PageVisible, Artwork3DDeactivationMode.PageInvisible), (artwork.Activation.Mode, artwork.Activation.DeactivationMode));
            Assert.Equal((false, true, Artwork3DPresentationStyle.Windowed), (artwork.Activation.ShowToolbar, artwork.Activation.ShowNavigationPanel, artwork.Activation.Style));
            // /Speed is read as the TimeMultiplier.
            Assert.Equal((Artwork3DAnimationType.Oscillating, 3, 2d), (artwork.AnimationStyle.Type, artwork.AnimationStyle.PlayCount, artwork.AnimationStyle.TimeMultiplier));
        }

        [Fact]
        public void ResolvesTheDefaultView()
        {
            // Each /3DV form gets its own annotation on stream 4, whose /DV is 2. The last
            // annotation uses stream 5, which has no /DV.
            var defaults = new[] { "<< /XN (Inline) >>", "/F", "/L", "/D", "(Target)", "(None)" };
            var artworks = Read(
                string.Concat(defaults.Select(x => $"<< /Subtype /3D /3DD 4 0 R /3DV {x} >>")) + "<< /Subtype /3D /3DD 5 0 R /3DV (None) >>",
                TestPdf.Stream("/Subtype /PRC /DV 2 /VA [<< /XN (Target) /IN (I0) >> << /XN (V1) /IN (Target) >> << /XN (V2) >> << /XN (V3) >>]", new byte[0]),
                TestPdf.Stream("/Subtype /PRC /VA [<< /XN (First) >> << /XN (Second) >>]", new byte[0]));

            // Traced case by case: an inline view is taken as it is, and /F and /L give the first
            // and last entries of /VA. /D follows /DV 2 to V2. (Target) matches the /IN of V1
            // rather than the /XN of the first view. (None) matches nothing and falls back to /DV,
            // which gives V2. With no /DV, the fallback is the first view.
            Assert.Equal(new[] { "Inline", "Target", "V3", "V2", "V1", "V2", "First" }, artworks.Select(x => x.DefaultView.ExternalName));
            // The format comes from the stream's /Subtype /PRC.
            Assert.Equal(Artwork3DFormat.Prc, artworks[0].Format);
        }

        [Fact]
        public void ParsesTheSettingsOfAView()
        {
            // Two views sit on one stream: the first sets nearly every entry, and the second sets
            // only a few, some of them in forms that fall back to defaults.
            var views = Read(
                "<< /Subtype /3D /3DD 4 0 R >>",
                TestPdf.Stream("/Subtype /U3D /VA [<< /XN (Full) /IN (Internal) /MS /M /C2W " + TwelveNumbers + " /U3DPath [(a) (b)] /CO 5 /NR true /MA [<< >> 1] "
                    + "/P << /Subtype /O /CS /XNF /F 10 /N 1 /FOV 30 /PS /H /OS 3 /OB /Min >> /BG << /C [1 0 0] /EA true >> "
                    + "/RM << /Subtype /Wireframe /AC [/DeviceRGB 0 1 0] /FC /BG /O 0.5 /CV 45 >> /LS << /Subtype /CAD >> "
                    + "/SA [<< /C [1 2 3] /O [null 1 0] /PO 0.5 /PC [/DeviceRGB 0 0 1] /IV true /IC [0 1 1] /ST true /SC false >>] "
                    + "/NA [<< /N (node) /O 0.25 /V false /M " + TwelveNumbers + " /RM << /Subtype /Solid >> /Data (about) >> << /O 1 >>] >> "
                    + "<< /MS /U3D /U3DPath (only) /P << /PS 2 >> /BG << /C [1 0] >> /RM << /Subtype /Custom /FC [/DeviceRGB 1 0 0] >> /LS << /Subtype /Moon >> >>]", new byte[0]))
                .Single().Views;

            var full = views[0];
            Assert.Equal(("Full", "Internal", Artwork3DMatrixSource.Matrix), (full.ExternalName, full.InternalName, full.MatrixSource));
            Assert.Equal(new[] { 1d, 0, 0, 0, 1, 0, 0, 0, 1, 5, 6, 7 }, full.CameraToWorld.Values);
            Assert.Equal(new[] { "a", "b" }, full.U3DPath);
            // /MA [<< >> 1] counts as one measurement, so only the dictionary is kept.
            Assert.Equal((5d, true, 1), (full.CenterOfOrbit, full.ResetNodes, full.Measurements.Count));

            var projection = full.Projection;
            // /Subtype /O gives Orthographic and /CS /XNF gives ExplicitNearFar. /F and /N are far
            // and near, /PS /H is Height scaling, and /OS 3 and /OB /Min are the orthographic
            // scale and binding.
            Assert.Equal((Artwork3DProjectionType.Orthographic, Artwork3DClippingStyle.ExplicitNearFar), (projection.Type, projection.ClippingStyle));
            Assert.Equal((10d, 1d, 30d), (projection.Far, projection.Near, projection.FieldOfView));
            Assert.Equal((Artwork3DScaling.Height, 3d, Artwork3DScaling.Min), (projection.PerspectiveScaling, projection.OrthographicScale, projection.OrthographicBinding));
            Assert.Equal((1d, 0d, 0d, true), (full.Background.Color.R, full.Background.Color.G, full.Background.Color.B, full.Background.EntireAnnotation));

            var renderMode = full.RenderMode;
            Assert.Equal((Artwork3DRenderModeType.Wireframe, "Wireframe", 1d), (renderMode.Type, renderMode.Name, renderMode.AuxiliaryColor.G));
            // /FC /BG sets FaceColorIsBackground and leaves FaceColor null.
            Assert.Equal((null, true, 0.5, 45d), (renderMode.FaceColor, renderMode.FaceColorIsBackground, renderMode.Opacity, renderMode.CreaseValue));
            Assert.Equal((Artwork3DLightingStyle.CAD, "CAD"), (full.LightingScheme.Style, full.LightingScheme.Name));

            var section = Assert.Single(full.CrossSections);
            Assert.Equal(new[] { 1d, 2, 3 }, section.Center);
            // A null in /O stays null, so [null 1 0] gives null, 1 and 0.
            Assert.Equal(new double?[] { null, 1, 0 }, section.Orientation);
            // /IC [0 1 1] has no colour space name, yet it is still read as a colour.
            Assert.Equal((0.5, 1d, true, 1d, true, false), (section.PlaneOpacity, section.PlaneColor.B, section.IntersectionVisible, section.IntersectionColor.G, section.ShowTransparent, section.SectionCapping));

            // The second /NA entry has no /N and is left out, so one node remains. Values[9] is
            // the first of the last three matrix numbers, which is 5.
            var node = Assert.Single(full.Nodes);
            Assert.Equal(("node", 0.25, false, 5d, Artwork3DRenderModeType.Solid, "about"), (node.Name, node.Opacity, node.Visible, node.Matrix.Values[9], node.RenderMode.Type, node.Data));

            var plain = views[1];
            // /MS /U3D gives the U3DPath source, and a single string in /U3DPath becomes a
            // one-item list.
            Assert.Equal((null, null, Artwork3DMatrixSource.U3DPath, "only"), (plain.ExternalName, plain.InternalName, plain.MatrixSource, plain.U3DPath.Single()));
            // Without /Subtype the projection is Perspective. A number in /PS gives Value scaling
            // with that value, and /OS and /OB fall back to 1 and Absolute.
            Assert.Equal((Artwork3DProjectionType.Perspective, Artwork3DScaling.Value, 2d, 1d, Artwork3DScaling.Absolute),
                (plain.Projection.Type, plain.Projection.PerspectiveScaling, plain.Projection.PerspectiveScalingValue, plain.Projection.OrthographicScale, plain.Projection.OrthographicBinding));
            // /C [1 0] has too few components, so the background falls back to the shared white
            // instance.
            Assert.Same(Graphics.Colors.RGBColor.White, plain.Background.Color);
            // An unknown /Subtype keeps its text in Name while Type is Unknown, for both the
            // render mode and the lighting scheme.
            Assert.Equal((Artwork3DRenderModeType.Unknown, "Custom", 1d, false), (plain.RenderMode.Type, plain.RenderMode.Name, plain.RenderMode.FaceColor.R, plain.RenderMode.FaceColorIsBackground));
            Assert.Equal((Artwork3DLightingStyle.Unknown, "Moon"), (plain.LightingScheme.Style, plain.LightingScheme.Name));
            Assert.Empty(plain.CrossSections);
        }

        [Fact]
        public void AppliesTheActivationDefaultsAndTakesTheFormatFromTheSignature()
        {
            // Object 4 is a U3D stream with no views. Objects 5 and 6 are file specifications
            // whose /EF entries lead to 7 ("junk") and 8 ("PRC data").
            var artworks = Read(
                "<< /Subtype /3D /3DD 4 0 R >> << /Subtype /3D /3DD 4 0 R /3DA << /AIS /U /D /PI /DIS /U >> >> "
                + "<< /Subtype /RichMedia /RichMediaContent << /Configurations [<< /Instances [<< /Asset 5 0 R >> << /Asset 6 0 R >>] >>] >> >> "
                + "<< /Subtype /3D >>",
                TestPdf.Stream("/Subtype /U3D", new byte[0]),
                "<< /F (model.bin) /EF << /F 7 0 R >> >>",
                "<< /UF (model) /EF << /UF 8 0 R >> >>",
                TestPdf.Stream("", Encoding.ASCII.GetBytes("junk")),
                TestPdf.Stream("", Encoding.ASCII.GetBytes("PRC data")));

            // With no /3DA, the shared default activation is used.
            Assert.Same(Artwork3DActivation.Default, artworks[0].Activation);
            Assert.Equal((Artwork3DActivationMode.Explicit, Artwork3DInstanceState.Live, true, false), (artworks[0].Activation.Mode, artworks[0].Activation.ActivationState, artworks[0].Activation.ShowToolbar, artworks[0].Activation.ShowNavigationPanel));
            Assert.Equal((Artwork3DAnimationType.None, true), (artworks[0].AnimationStyle.Type, artworks[0].IsInteractive));
            // There is no /VA, so there is no default view.
            Assert.Null(artworks[0].DefaultView);

            var refused = artworks[1].Activation;
            // /AIS /U is not kept for the activation state, which stays Live, while /D /PI and
            // /DIS /U are kept.
            Assert.Equal((Artwork3DInstanceState.Live, Artwork3DDeactivationMode.PageInvisible, Artwork3DInstanceState.Uninstantiated), (refused.ActivationState, refused.DeactivationMode, refused.DeactivationState));

            var richMedia = artworks[2];
            // The expected stream is 8 0 R from the second instance, not the "junk" under
            // model.bin from the first. Prc matches the data that starts with "PRC", and the file
            // name comes from /UF.
            Assert.Equal((Artwork3DFormat.Prc, "model", new IndirectReference(8, 0)), (richMedia.Format, richMedia.FileName, richMedia.StreamReference));
            // A RichMedia annotation with no settings gets Explicit activation and deactivation,
            // with the toolbar shown.
            Assert.Equal((Artwork3DActivationMode.Explicit, Artwork3DDeactivationMode.Explicit, true), (richMedia.Activation.Mode, richMedia.Activation.DeactivationMode, richMedia.Activation.ShowToolbar));

            // A 3D annotation without /3DD gives no artwork.
            Assert.Null(artworks[3]);
        }
    }
}
