# Fills the S3 stand-in (moto's server at AWS_ENDPOINT_URL_S3) with the files the add-in downloads,
# named from the vendor stand-in's data folder given as the argument.
import io
import json
import os
import sys
import zipfile

import boto3

data = sys.argv[1]
s3 = boto3.client("s3", endpoint_url=os.environ["AWS_ENDPOINT_URL_S3"])


def load(name):
    with open(os.path.join(data, name)) as f:
        return json.load(f)


def put(bucket, key, body):
    s3.put_object(Bucket=bucket, Key=key, Body=body)


for bucket in ("content-bucket", "mellefen"):
    s3.create_bucket(Bucket=bucket, CreateBucketConfiguration={"LocationConstraint": "us-east-2"})

put("content-bucket", "Categories.json", json.dumps({"Categories": [c["Name"] for c in load("categories.json")]}))

with open(os.path.join(data, "plugin_version.txt")) as f:
    version = f.read().strip()
package = io.BytesIO()
with zipfile.ZipFile(package, "w") as z:
    z.writestr("Mellefen-Powerpoint-Plugin.%s.exe" % version, "stand-in installer %s" % version)
put("content-bucket", "Mellefen-Powerpoint-Plugin.%s.zip" % version, package.getvalue())

# Keys as the library controls build them from FileName.
names = {
    "icons": lambda n: [n],
    "vectors": lambda n: [n + ".pptx"],
    "templates": lambda n: [n + "_16x9.pptx", n + "_4x3.pptx"],
    "themes": lambda n: [n + "_16_9.pptx", n + "_4_3.pptx"],
}
for folder, keys in names.items():
    for item in load(folder + ".json"):
        for key in keys(item["FileName"]):
            put("mellefen", folder + "/" + key, "stand-in content of " + key)
