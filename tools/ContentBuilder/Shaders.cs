// The game's own shaders, written in GLSL (1.10, as MonoGame's OpenGL effects are): what their names say and
// the parameters and techniques that the code sets. Position, Color, TextureCoordinate and Normal are vertex
// element usages 0, 1, 2 and 3.
namespace ContentBuilder
{
  static class Shaders
  {
    const string spriteVaryings = "varying vec4 vFrontColor;\nvarying vec4 vTexCoord0;\n";

    // particles and trails: the texture times the vertex colour (the code draws it additively)
    public static EffectSource Textured()
    {
      EffectSource e = new EffectSource { Technique = "Textured" }
        .Uniform("xWorld", ParamType.Matrix, true)
        .Uniform("xView", ParamType.Matrix, true)
        .Uniform("xProjection", ParamType.Matrix, true)
        .Sampler("xTextureSampler", "xTexture");
      e.Attributes.Add(("vs_v0", 0));
      e.Attributes.Add(("vs_v1", 1));
      e.Attributes.Add(("vs_v2", 2));
      e.VertexShader =
        "attribute vec4 vs_v0;\nattribute vec4 vs_v1;\nattribute vec4 vs_v2;\n" +
        "varying vec4 vColor;\nvarying vec2 vTex;\n" +
        "void main()\n{\n" +
        "gl_Position = vec4(vs_v0.xyz, 1.0) * xWorld * xView * xProjection;\n" +
        "vColor = vs_v1;\nvTex = vs_v2.xy;\n" + Mgfx.PositionFixup + "}\n";
      e.PixelShader =
        "varying vec4 vColor;\nvarying vec2 vTex;\n" +
        "void main()\n{\ngl_FragColor = texture2D(xTextureSampler, vTex) * vColor;\n}\n";
      return e;
    }

    // bloom, pass 1: keeps only what is brighter than the threshold
    public static EffectSource BloomExtract()
    {
      EffectSource e = new EffectSource()
        .Uniform("BloomThreshold", ParamType.Float, false)
        .Sampler("TextureSampler", "Texture");
      e.PixelShader = spriteVaryings +
        "void main()\n{\nvec4 c = texture2D(TextureSampler, vTexCoord0.xy);\n" +
        "gl_FragColor = clamp((c - BloomThreshold) / (1.0 - BloomThreshold), 0.0, 1.0);\n}\n";
      return e;
    }

    // bloom, passes 2 and 3: a gaussian blur along the offsets the code sets (horizontal, then vertical)
    public const int BlurSamples = 15;

    public static EffectSource GaussianBlur()
    {
      EffectSource e = new EffectSource()
        .Uniform("SampleWeights", ParamType.Float, false, BlurSamples)
        .Uniform("SampleOffsets", ParamType.Vector2, false, BlurSamples)
        .Sampler("TextureSampler", "Texture");
      e.PixelShader = spriteVaryings +
        "void main()\n{\nvec4 c = vec4(0.0);\n" +
        "for (int i = 0; i < " + BlurSamples + "; i++)\n" +
        "  c += texture2D(TextureSampler, vTexCoord0.xy + SampleOffsets(i)) * SampleWeights(i);\n" +
        "gl_FragColor = c;\n}\n";
      return e;
    }

    // bloom, pass 4: the blurred bloom (sampler 0) over the scene (sampler 1), each with its intensity and saturation
    public static EffectSource BloomCombine()
    {
      EffectSource e = new EffectSource()
        .Uniform("BloomIntensity", ParamType.Float, false)
        .Uniform("BaseIntensity", ParamType.Float, false)
        .Uniform("BloomSaturation", ParamType.Float, false)
        .Uniform("BaseSaturation", ParamType.Float, false)
        .Sampler("BloomSampler", "BloomTexture")
        .Sampler("BaseSampler", "BaseTexture");
      e.PixelShader = spriteVaryings +
        "vec4 saturate(vec4 c, float s)\n{\nfloat grey = dot(c.rgb, vec3(0.3, 0.59, 0.11));\nreturn mix(vec4(grey), c, s);\n}\n" +
        "void main()\n{\n" +
        "vec4 bloom = saturate(texture2D(BloomSampler, vTexCoord0.xy), BloomSaturation) * BloomIntensity;\n" +
        "vec4 base = saturate(texture2D(BaseSampler, vTexCoord0.xy), BaseSaturation) * BaseIntensity;\n" +
        "base *= (1.0 - clamp(bloom, 0.0, 1.0));\n" +
        "gl_FragColor = base + bloom;\n}\n";
      return e;
    }

    // the starfield dust: point sprites, smaller and fainter with distance from the camera
    public static EffectSource PointSprites()
    {
      EffectSource e = new EffectSource()
        .Uniform("WVPMatrix", ParamType.Matrix, true)
        .Uniform("CameraPosition", ParamType.Vector3, true)
        .Sampler("SpriteSampler", "SpriteTexture");
      e.Attributes.Add(("vs_v0", 0));
      e.Attributes.Add(("vs_v1", 1));
      e.VertexShader =
        "attribute vec4 vs_v0;\nattribute vec4 vs_v1;\nvarying vec4 vColor;\n" +
        "void main()\n{\n" +
        "gl_Position = vec4(vs_v0.xyz, 1.0) * WVPMatrix;\n" +
        "float d = distance(vs_v0.xyz, CameraPosition);\n" +
        "gl_PointSize = 12.0 * clamp(2.0 / max(d, 0.01), 0.25, 1.0);\n" +
        "vColor = vs_v1 * vec4(1.0, 1.0, 1.0, clamp(1.0 - d / 5.0, 0.0, 1.0));\n" + Mgfx.PositionFixup + "}\n";
      e.PixelShader =
        "varying vec4 vColor;\n" +
        "void main()\n{\ngl_FragColor = texture2D(SpriteSampler, gl_PointCoord) * vColor;\n}\n";
      return e;
    }

    // the models' own effect: lit by the star (LightPosition, LightColor) over the ambient colour, with a
    // specular highlight, the texture and the normal map when set. An unset texture reads as opaque black
    // (0,0,0,1) in OpenGL; it is then taken as white, and an unset normal map as flat.
    public static EffectSource Model()
    {
      EffectSource e = new EffectSource()
        .Uniform("World", ParamType.Matrix, true)
        .Uniform("View", ParamType.Matrix, true)
        .Uniform("Projection", ParamType.Matrix, true)
        .Uniform("LightPosition", ParamType.Vector3, true)
        .Uniform("AmbientLightColor", ParamType.Vector4, false)
        .Uniform("LightColor", ParamType.Vector4, false)
        .Uniform("Shininess", ParamType.Float, false)
        .Uniform("SpecularPower", ParamType.Float, false)
        .Sampler("TextureSampler", "Texture")
        .Sampler("NormalSampler", "NormalMap");
      e.Attributes.Add(("vs_v0", 0));
      e.Attributes.Add(("vs_v1", 3));
      e.Attributes.Add(("vs_v2", 2));
      e.VertexShader =
        "attribute vec4 vs_v0;\nattribute vec4 vs_v1;\nattribute vec4 vs_v2;\n" +
        "varying vec3 vPosition;\nvarying vec3 vNormal;\nvarying vec3 vLight;\nvarying vec2 vTex;\n" +
        "void main()\n{\n" +
        "mat4 worldView = World * View;\n" +
        "vec4 p = vec4(vs_v0.xyz, 1.0) * worldView;\n" +
        "vPosition = p.xyz;\n" +
        "vNormal = (vec4(vs_v1.xyz, 0.0) * worldView).xyz;\n" +
        "vLight = (vec4(LightPosition, 1.0) * View).xyz;\n" +
        "vTex = vs_v2.xy;\n" +
        "gl_Position = p * Projection;\n" + Mgfx.PositionFixup + "}\n";
      e.PixelShader =
        "varying vec3 vPosition;\nvarying vec3 vNormal;\nvarying vec3 vLight;\nvarying vec2 vTex;\n" +
        "bool unset(vec4 c)\n{\nreturn c == vec4(0.0, 0.0, 0.0, 1.0);\n}\n" +
        "void main()\n{\n" +
        "vec3 n = normalize(vNormal);\n" +
        "vec4 bump = texture2D(NormalSampler, vTex);\n" +
        "if (!unset(bump))\n{\n" +
        "  vec3 dp1 = dFdx(vPosition);\n  vec3 dp2 = dFdy(vPosition);\n" +
        "  vec2 duv1 = dFdx(vTex);\n  vec2 duv2 = dFdy(vTex);\n" +
        "  vec3 t = normalize(dp1 * duv2.y - dp2 * duv1.y);\n  vec3 b = normalize(cross(n, t));\n" +
        "  vec3 m = bump.xyz * 2.0 - 1.0;\n" +
        "  n = normalize(t * m.x + b * m.y + n * m.z);\n}\n" +
        "vec4 tex = texture2D(TextureSampler, vTex);\n" +
        "if (unset(tex))\n  tex = vec4(1.0);\n" +
        "vec3 l = normalize(vLight - vPosition);\n" +
        "vec3 v = normalize(-vPosition);\n" +
        "float diffuse = max(dot(n, l), 0.0);\n" +
        "float specular = pow(max(dot(reflect(-l, n), v), 0.0), SpecularPower) * Shininess;\n" +
        "vec3 c = tex.rgb * (AmbientLightColor.rgb + LightColor.rgb * diffuse) + LightColor.rgb * specular;\n" +
        "gl_FragColor = vec4(c, tex.a * AmbientLightColor.a);\n}\n";
      return e;
    }
  }
}
