/*
 * Converts Brush values to and from a JSON object with System.Text.Json. Read walks the object's
 * properties, collecting a paint type, color, start and end spots, radii and a color-stop map into
 * locals that start at defaults. It then builds a Brush from a solid color or from a linear or
 * radial gradient. Write emits the same property names. Both directions pass Spot values to the
 * Spot converter held by the options, so spots share one format in both.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Northwoods.Go
{
    /// <summary>
    /// Used to serialize/deserialize brushes.
    /// </summary>
    internal class BrushJsonConverter : JsonConverter<Brush>
    {
        /// <inheritdoc />
        public override Brush Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            if (reader.TokenType != JsonTokenType.StartObject)
            {
                Trace.Error("Invalid Brush JSON");
            }

            // The Spot converter comes from the options rather than being created here, so nested
            // Start and End values use whatever Spot format the serializer is configured with.
            var spotConverter = (JsonConverter<Spot>)options.GetConverter(typeof(Spot));
            // These defaults apply to any property the JSON leaves out; an object with no Type
            // gives a black solid brush. StartRadius 0 and EndRadius NaN match the values Write
            // omits.
            var type = "SolidPaint";
            var color = "black";
            var start = Spot.None;
            var end = Spot.None;
            var startRadius = 0.0;
            var endRadius = Double.NaN;
            Dictionary<float, string> colorStops = null;

            while (reader.Read())
            {
                if (reader.TokenType == JsonTokenType.EndObject)
                {
                    break;
                }
                else if (reader.TokenType != JsonTokenType.PropertyName)
                {
                    Trace.Error("Invalid Brush JSON");
                }

                var propertyName = reader.GetString();
                // Moves from the property name to its value token, so each case below begins on
                // the value; the Spot converter reads through the end of a nested object.
                reader.Read();
                switch (propertyName)
                {
                    case "Type":
                        type = reader.GetString();
                        // Default spots are filled in only where still None, so a Start or End
                        // that comes before Type is kept. For example,
                        // {"Start":…,"Type":"LinearGradientPaint"} keeps the given Start, and End
                        // becomes Bottom; a Start that comes after Type simply overwrites the
                        // default.
                        if (type == "LinearGradientPaint")
                        {
                            start = start == Spot.None ? Spot.Top : start;
                            end = end == Spot.None ? Spot.Bottom : end;
                        }
                        else if (type == "RadialGradientPaint")
                        {
                            start = start == Spot.None ? Spot.Center : start;
                            end = end == Spot.None ? Spot.Center : end;
                        }
                        break;
                    case "Color": color = reader.GetString(); break;
                    case "Start": start = spotConverter.Read(ref reader, typeof(Spot), options); break;
                    case "End": end = spotConverter.Read(ref reader, typeof(Spot), options); break;
                    case "StartRadius": startRadius = reader.GetDouble(); break;
                    case "EndRadius":
                        // EndRadius is accepted as a number or as an invariant-culture numeric
                        // string; any other token, such as null, leaves it NaN.
                        if (reader.TokenType == JsonTokenType.Number)
                        {
                            endRadius = reader.GetDouble();
                        }
                        else if (reader.TokenType == JsonTokenType.String)
                        {
                            endRadius = Double.Parse(reader.GetString(), System.Globalization.CultureInfo.InvariantCulture);
                        }
                        break;
                    case "ColorStops":
                        if (reader.TokenType != JsonTokenType.StartObject)
                        {
                            Trace.Error("Invalid Brush JSON");
                        }
                        // Stops are read as an object whose property names are invariant-culture
                        // positions, e.g. "0.5":"red" becomes key 0.5f; if a key repeats, the
                        // later value wins because the indexer overwrites.
                        colorStops = new Dictionary<float, string>();
                        while (reader.Read())
                        {
                            if (reader.TokenType == JsonTokenType.EndObject) break;
                            var key = float.Parse(reader.GetString(), System.Globalization.CultureInfo.InvariantCulture);
                            reader.Read();
                            var value = reader.GetString();
                            colorStops[key] = value;
                        }
                        break;
                    // Write emits Class, so Read must accept it, but it plays no part in which
                    // paint is built.
                    case "Class": break;
                    default:
                        Trace.Error("Invalid Brush JSON");
                        break;
                }
            }

            // The collected type picks the paint; Start, End and the radii apply only to the
            // gradient kinds.
            if (type == "SolidPaint")
            {
                return new Brush(color);
            }
            else if (type == "LinearGradientPaint")
            {
                return new Brush(new LinearGradientPaint(colorStops, start, end));
            }
            else if (type == "RadialGradientPaint")
            {
                return new Brush(new RadialGradientPaint(colorStops, start, end, startRadius, endRadius));
            }
            else
            {
                Trace.Error("Invalid Brush JSON");
                return null;
            }
        }

        /// <inheritdoc />
        public override void Write(Utf8JsonWriter writer, Brush value, JsonSerializerOptions options)
        {
            Paint p = value.Paint;
            writer.WriteStartObject();
            // Records the runtime type name of the brush itself; Read skips this property.
            writer.WriteString("Class", value.GetType().Name);
            if (p == null)
            {
                writer.WriteNull("Type");
            }
            else
            {
                writer.WriteString("Type", p.GetType().Name);
                var sp = p as SolidPaint;
                if (sp != null)
                {
                    writer.WriteString("Color", sp.Color);
                }
                else
                {
                    var gp = p as GradientPaint;
                    if (gp != null)
                    {
                        var spotConverter = (JsonConverter<Spot>)options.GetConverter(typeof(Spot));
                        writer.WritePropertyName("Start");
                        spotConverter.Write(writer, gp.Start, options);
                        writer.WritePropertyName("End");
                        spotConverter.Write(writer, gp.End, options);

                        var rgp = p as RadialGradientPaint;
                        if (rgp != null)
                        {
                            // Each radius is written only when it differs from Read's default, so
                            // omitting it still round-trips to 0 or NaN.
                            if (rgp.StartRadius != 0)
                            {
                                writer.WriteNumber("StartRadius", rgp.StartRadius);
                            }
                            if (!Double.IsNaN(rgp.EndRadius))
                            {
                                writer.WriteNumber("EndRadius", rgp.EndRadius);
                            }
                        }
                        if (gp.ColorStops != null)
                        {
                            writer.WritePropertyName("ColorStops");
                            writer.WriteStartObject();
                            foreach (KeyValuePair<float, string> entry in gp.ColorStops)
                            {
                                // Keys use the invariant culture to match float.Parse in Read, so
                                // 0.5f is always written as "0.5" whatever the current culture.
                                writer.WriteString(entry.Key.ToString(System.Globalization.CultureInfo.InvariantCulture), entry.Value);
                            }
                            writer.WriteEndObject();
                        }
                    }
                }
            }
            writer.WriteEndObject();
        }
    }
}
