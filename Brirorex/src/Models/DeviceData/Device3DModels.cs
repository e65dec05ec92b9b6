using HelixToolkit.Wpf;using Microsoft.Win32;using Newtonsoft.Json;using Newtonsoft.Json.Serialization;using System;using System.Collections;using System.Collections.Generic;using System.IO;using System.Linq;using System.Reflection;using System.Windows.Media.Media3D;using Brirorex.Helpers;using System.Windows.Threading;


namespace Brirorex.Models.DeviceData
{
    public static class Device3DModels
    {

        /// <summary>
        /// Reads resources\models.json beside the executing assembly on every call, so each load
        /// sees the current file. An unknown model name throws from getModelFromName before the
        /// target is changed.
        /// </summary>
        public static void LoadModel(Device3D_base target, string modelName)
        {
            var path = Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath) + "\\resources\\";

            //Read models from json
            var all_models = JsonConvert.DeserializeObject<jsonModels>(File.ReadAllText(path + "models.json"));

            //Find the correct model by its unique name
            var model = all_models.getModelFromName(modelName);

            //Set the image file (png file of 3d model icon for GUI)
            var image = path + model.Icon;
            // Icon is set even if the model import below fails.
            target.Icon = image;

            //Setup the translation
            var position = new TranslateTransform3D(model.Translation[0], model.Translation[1], model.Translation[2]);

            //Setup the rotation (Quaternion, what else)
            var rotationQuat = TransformConverters.AnglesToQuaternion(model.Rotation[0], model.Rotation[1], model.Rotation[2]);
            var rotation = new RotateTransform3D(new QuaternionRotation3D(rotationQuat));

            //Helix toolkit model loader
            var modelImporter = new ModelImporter();
            
            //Translate and rotate the model before rendering!
            target.InitialTransform = new Transform3DCollection();
            // Translation is added first, so it is applied before the rotation within this
            // collection.
            target.InitialTransform.Add(position);
            target.InitialTransform.Add(rotation);

            // Import failures are only logged; the target keeps its previous Model, while Icon and
            // InitialTransform are already replaced.
            try
            {
                //Load the model
                var newModel = modelImporter.Load(path + model.Model, null, false);
                target.Model = newModel;
            }
            catch (Exception e)
            {
                Console.WriteLine("Error loading new model: " + e.Message);
            }
        }

        //Class to represent the json structure used to load different models from the resources folder
        public class jsonModels
        {
            /// <summary>
            /// Translation and Rotation arrays must hold at least three elements, or LoadModel
            /// throws IndexOutOfRangeException.
            /// </summary>
            public IList<jsonModel> Models { get; set; }
            
            public jsonModel getModelFromName(string Name)
            {
                foreach (var model in Models)
                    if (model.Name == Name)
                        return model;

                // Names are compared exactly and case-sensitively; the first match wins when names
                // repeat.
                throw new Exception(Name + " not found");
            }

            public class jsonModel
            {
                public string Name { get; set; }
                public string Model { get; set; }
                public string Icon  {get; set;}
                public double[] Translation { get; set; }
                public double[] Rotation { get; set; }
            }
        }
    }
}
