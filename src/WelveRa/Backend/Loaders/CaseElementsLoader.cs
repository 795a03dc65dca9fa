/*
 * Downloads a case's element lists from JSON files in the case-elements folder and gathers them
 * into one CaseElementContainer. The info list is always requested, navigation elements only for
 * VR-capable cases and equirectangular elements only for 360-capable ones. Each requested list
 * raises _caseElementsToLoad, and each list is marked done through OnCaseElementListLoaded. The
 * equirectangular list is marked done only after all of its images have come back through
 * OnImageReady. When the number of finished lists equals the number requested, the container goes
 * to the caller.
 */
using System.Collections.Generic;
using System.IO;
using Amazon.Runtime;
using Amazon.S3;
using Amazon.S3.Model;
using WelveRa.DataModel;
using WelveRa.DataModel.CaseElements;
using UnityEngine;

namespace WelveRa.Backend.Loaders
{
    public class CaseElementsLoader
    {
        private const string IMAGE_FILENAME_EXTENSION = ".jpg";

        private readonly IAmazonS3 _amazonS3Client;
        private readonly string _bucketName;
        private System.Action<CaseElementContainer> _onCaseElementsReady;
        private System.Action<Texture2D[]> _onImagesReady;
        /// <summary>
        /// The counter fields are never reset, so one instance handles a single GetCaseElements
        /// call.
        /// </summary>
        private int _imagesToLoad;
        private List<Texture2D> _loadedImages;
        /// <summary>
        /// Number of element lists requested, from one to three depending on the manifest's
        /// capabilities.
        /// </summary>
        private int _caseElementsToLoad;
        private int _caseElementsLoaded;
        private CaseElementContainer _elementContainer;
        private int _equirectangularImageWaitCount;

        public CaseElementsLoader(IAmazonS3 amazonS3Client, string bucketName)
        {
            _amazonS3Client = amazonS3Client;
            _bucketName = bucketName;
        }

        public void GetCaseElements(CaseManifest caseManifest, System.Action<CaseElementContainer> onCaseElementsReady)
        {
            _onCaseElementsReady = onCaseElementsReady;
            // Each call gets a fresh container. A list whose JSON fails to load leaves its
            // property unset.
            _elementContainer = new CaseElementContainer();

            _caseElementsToLoad++;
            var infoElementsRelativePath = caseManifest.Path + Locations.CaseElementsDirectory + "InfoElements.json";

            // A null container means the file could not be loaded. The list is still marked done
            // so that the final callback is not held back.
            DownloadUtil.LoadJsonFile<InfoElementContainer>(_amazonS3Client, _bucketName, infoElementsRelativePath, ".json", container =>
            {
                if (container != null)
                {
                    _elementContainer.InfoElements = container.InfoElements;
                }

                OnCaseElementListLoaded();
            });

            if (caseManifest.Capabilities.IsVRCapable)
            {
                DownloadNavigationElements(caseManifest);
            }

            if (caseManifest.Capabilities.Is360Capable)
            {
                DownloadEquirectangularElements(caseManifest);
            }
        }

        private void DownloadEquirectangularElements(CaseManifest caseManifest)
        {
            _caseElementsToLoad++;
            var eqElementsRelativePath = caseManifest.Path + Locations.CaseElementsDirectory + "EquirectangularElements.json";

            DownloadUtil.LoadJsonFile<EquirectangularElementContainer>(_amazonS3Client, _bucketName, eqElementsRelativePath, ".json", container =>
            {
                if (container != null)
                {
                    var equirectangularElements = container.EquirectangularElements;
                    _elementContainer.EquirectangularElements = equirectangularElements;
                    foreach (var equirectangularElement in equirectangularElements)
                    {
                        // The count is raised for each element before its image request starts, so
                        // it covers every image in the list.
                        _imagesToLoad++;
                        // The image key joins the case path, the elements folder, the image folder
                        // and the element's file name without separators, so each part must end
                        // with its own.
                        var request = new GetObjectRequest
                        {
                            BucketName = _bucketName,
                            Key = caseManifest.Path + Locations.CaseElementsDirectory + Locations.EquirectangularImageDirectory + equirectangularElement.GetFileName(),
                        };

                        var asyncOptions = new AsyncOptions {ExecuteCallbackOnMainThread = true};

                        // The callback runs on the main thread, as textures are built inside it.
                        _amazonS3Client.GetObjectAsync(request, responseObject =>
                        {
                            // A failed image is still counted, and its element is left without one.
                            if (responseObject.Response == null)
                            {
                                Debug.LogError("Request failed. no response for key: " + request.Key);
                                OnImageReady();
                                return;
                            }

                            var newImage = DownloadUtil.MakeTexture2DFromStream(responseObject.Response.ResponseStream);
                            // Path.GetFileName keeps only the part after the last directory
                            // separator, and that becomes the texture's name.
                            var fileName = Path.GetFileName(responseObject.Response.Key);
                            if (fileName != null)
                            {
                                newImage.name = fileName;
                            }
                            else
                            {
                                Debug.LogWarning("Failed to find filename for texture: " + responseObject.Response.Key);
                            }

                            // The texture is stored on the element object that is already in
                            // _elementContainer, so the caller sees it through the container.
                            equirectangularElement.SetEquirectangularImage(newImage);
                            OnImageReady();
                        }, asyncOptions);
                    }

                    // With no elements, no image callback will ever come, so the list is marked
                    // done here instead.
                    if (equirectangularElements.Length == 0)
                    {
                        OnCaseElementListLoaded();
                    }
                }
                else
                {
                    OnCaseElementListLoaded();
                }
            });
        }

        private void DownloadNavigationElements(CaseManifest caseManifest)
        {
            _caseElementsToLoad++;
            var navElementsRelativePath = caseManifest.Path + Locations.CaseElementsDirectory + "NavigationElements.json";

            DownloadUtil.LoadJsonFile<NavigationElementContainer>(_amazonS3Client, _bucketName, navElementsRelativePath, ".json", container =>
            {
                if (container != null)
                {
                    _elementContainer.NavigationElements = container.NavigationElements;
                }
                OnCaseElementListLoaded();
            });
        }


        private void OnImageReady()
        {
            // For example, three images set the count to 3. The third reply brings it to 0 and
            // marks the equirectangular list done once.
            _imagesToLoad--;
            if (_imagesToLoad <= 0)
            {
                OnCaseElementListLoaded();
            }
        }

        private void OnCaseElementListLoaded()
        {
            _caseElementsLoaded++;
            // For example, a case that is both VR-capable and 360-capable requests three lists.
            // The final callback fires on the third completion, whichever list that is.
            if (_caseElementsLoaded == _caseElementsToLoad)
            {
                _onCaseElementsReady(_elementContainer);
            }
        }
    }
}
